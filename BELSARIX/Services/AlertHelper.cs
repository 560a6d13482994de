/*
 * Shows simple alerts with a single OK button on the current main page, always dispatched to the
 * UI thread, with named helpers that supply fixed titles and messages for common cases.
 */
using System;
using Xamarin.Forms;

namespace BELSARIX.Services
{
	public class AlertHelper : IAlertHelper
	{
		public void DisplayAlert(string title, string message)
		{
			Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(title, message, "OK"));
		}

		public void NetworkError()
		{
			DisplayAlert("Network", "Network Disconnected");
		}

		public void ApplicationError()
		{
			DisplayAlert("Error", "An error occurred");
		}

		public void SearchMessage()
		{
			DisplayAlert("Voter Search", "You have not provided both zip code and birthdate, so some features will not be available.");
		}
	}
}
