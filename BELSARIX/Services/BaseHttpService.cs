/*
 * Base class for services that call JSON web APIs, using one HttpClient per instance with a 30
 * second timeout. Both protected SendRequestAsync overloads funnel into the internal one, which
 * builds and sends the request and deserializes the reply only when given a result type. A
 * transport failure becomes NetworkException and a 404 becomes NotFoundException. Each failure is
 * traced with the URL and any response text before it propagates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Unity;

namespace BELSARIX.Services
{
	public abstract class BaseHttpService : IDisposable
	{
		/// <summary>
		/// Unity injects this after construction, so it may still be null when a request fails, and
		/// DebugWrite guards for that.
		/// </summary>
		[Dependency] public ITraceService TraceService { protected get; set; }

		protected BaseHttpService()
		{
			HttpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };
		}

		protected HttpClient HttpClient { get; }

		protected async Task<T> SendRequestAsync<T>(Uri url, HttpMethod httpMethod = null, IDictionary<string, string> headers = null, object requestData = null)
		{
			var result = await SendRequestAsync(url, typeof(T), httpMethod, headers, requestData).ConfigureAwait(false);
			return (T)result;
		}

		protected async Task SendRequestAsync(Uri url, HttpMethod httpMethod = null, IDictionary<string, string> headers = null, object requestData = null)
		{
			await SendRequestAsync(url, null, httpMethod, headers, requestData).ConfigureAwait(false);
		}

		internal virtual async Task<object> SendRequestAsync(Uri url, Type resultType, HttpMethod httpMethod = null, IDictionary<string, string> headers = null, object requestData = null)
		{
			httpMethod = httpMethod == null ? HttpMethod.Get : httpMethod;

			var request = new HttpRequestMessage(httpMethod, url);
			if (headers != null)
			{
				foreach (var header in headers)
					request.Headers.Add(header.Key, header.Value);
			}

			// Methods are compared by name string. Only POST and PUT get a JSON body, so
			// requestData is ignored for GET, DELETE and any other method.
			if (httpMethod.Method == HttpMethod.Post.Method || httpMethod.Method == HttpMethod.Put.Method)
			{
				// allow JSON when posting data to the service
				request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
				if (requestData != null)
				{
					var json = JsonConvert.SerializeObject(requestData);
					request.Content = new StringContent(json, Encoding.UTF8, "application/json");
				}
			}
			else
			{
				request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
			}

			HttpResponseMessage response = null;
			string content = null;
			try
			{
				response = await HttpClient.SendAsync(request).ConfigureAwait(false);
				// The body is read before EnsureSuccessStatusCode, so error responses still have
				// their text available for the trace in the catch blocks.
				content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				response.EnsureSuccessStatusCode();

				// deserialize unless something was initiated locally and given an expected result type
				if (resultType != null)
					return JsonConvert.DeserializeObject(content, resultType);
				else
					return null;
			}
			catch (HttpRequestException hrex)
			{
				DebugWrite(hrex, url, content);

				// A null response means SendAsync itself failed and no reply arrived. A response
				// with any failing status other than 404 rethrows the original
				// HttpRequestException.
				if (response == null)
					throw new NetworkException("Network Error", hrex);
				else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
					throw new NotFoundException("Service Method Not Found", hrex);
				throw;
			}
			catch (OperationCanceledException tcex)
			{
				// HttpClient reports its timeout as a cancellation, which becomes NetworkException
				// here; response content is not traced in this case.
				DebugWrite(tcex, url, null);
				throw new NetworkException("Timeout", tcex);
			}
			catch (Exception ex)
			{
				DebugWrite(ex, url, content);
				throw;
			}
		}


		void DebugWrite(Exception exception, Uri url, string content)
		{
			var sb = new StringBuilder();
			sb.AppendLine($"Network Error accessing {url}");
			sb.AppendLine(exception.GetType().Name + ": " + exception.Message);
			if (content != null)
				sb.AppendLine(content);
			TraceService?.Trace(sb.ToString());
		}

		protected string BuildActionUri(string baseUri, Dictionary<string, string> parameters)
		{
			// For example, {zip: "70801", name: "A B"} gives baseUri?zip=70801&name=A%20B. Values
			// are escaped but names are not, and an empty dictionary leaves a trailing question
			// mark.
			return baseUri + "?" + string.Join("&", (from name in parameters.Keys
													select name + "=" + Uri.EscapeDataString(parameters[name])).ToArray());
		}

		protected string BuildActionUri(string baseUri, object parameters)
		{
			var properties = new Dictionary<string, string>();
			// Only public instance properties with non-null values become parameters, each
			// formatted with ToString, so dates and numbers follow the current culture's default
			// format.
			foreach (var property in parameters.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				var value = property.GetValue(parameters);
				if (value != null)
					properties.Add(property.Name, value.ToString());
			}

			return BuildActionUri(baseUri, properties);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				HttpClient?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}

	public class NetworkException : Exception
	{
		public NetworkException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class NotFoundException : Exception
	{
		public NotFoundException(string message, Exception innerException) : base(message, innerException) { }
	}
}
