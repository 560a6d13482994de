/*
 * Sends error reports to a remote logging endpoint through the shared HTTP helper, while the event
 * tracking and logging calls accept input and do nothing. Each tracked exception is traced locally
 * first. Unless it is a known application exception, it is then tagged with app version and
 * platform, wrapped in an error record with the environment and a fixed application name, and
 * posted.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BELSARIX.Infrastructure;
using Newtonsoft.Json;


namespace BELSARIX.Services
{
	public class AnalyticsService : BaseHttpService, IAnalyticsService
	{
		Uri _apiUri;
		string _platform;
		string _version;
		string _environment;

		public AnalyticsService(string apiUrl, string platform, string environment, string version) : base()
		{
			_apiUri = new Uri(apiUrl);
			_platform = platform;
			_environment = environment;
			_version = version;
		}

		public async Task TrackError(Exception exception)
		{
			TraceService.Trace(exception.GetType().Name + ": " + exception.Message);

			// don't send for known errors
			if (exception is VoterPortalException)
				return;

			exception.Data["AppVersion"] = _version;
			exception.Data["Platform"] = _platform;
			var error = new ErrorInformation(_environment, "Geaux Vote Mobile", exception);

			try
			{
				// The relative path is resolved against _apiUri, so the base URL needs a trailing
				// slash to keep its last path segment.
				await SendRequestAsync(new Uri(_apiUri, "LogError"), HttpMethod.Post, requestData: error);
			}
			catch (Exception)
			{
				// nothing same user can do -- don't want to recurisvely log errors
			}
		}

		public void TrackEvent(string name, IDictionary<string, string> properties)
		{
		}

		public void Report(Exception ex, IDictionary<string, string> properties)
		{
			TrackError(ex);
		}

		public void Log(string message, IDictionary<string, string> properties)
		{
		}
	}
}
