/*
 * Lets the user pick one voter from a search that returned several matches. Initialize takes the
 * search result and destination from the navigation parameters. Choosing a voter loads and
 * persists that voter with the search's access log id and warns if the search lacked zip code and
 * birthdate. It then resets navigation to the page named by the destination, or goes to the
 * maintenance page when the service is not live.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using BELSARIX.Services;
using BELSARIX.Models;
using BELSARIX.Infrastructure;

namespace BELSARIX.ViewModels
{
	public class VoterChoiceViewModel : BaseViewModel
	{
		VoterSearchItem[] _voters;
		int? _accessLogId;
		string _destination;

		/// <summary>
		/// A new command instance is created each time this property is read.
		/// </summary>
		public ICommand ChooseVoter => new AsyncCommand<VoterSearchItem>(searchItem => Try(LoadVoter, searchItem));

		public override void Initialize(Prism.Navigation.INavigationParameters parameters)
		{
			base.Initialize(parameters);
			Loading = false; // mostly false, but need to turn loading off if we see this page from loading stub
			var searchResult = (VoterSearchResult)parameters["searchResults"];
			_destination = (string)parameters["destination"];
			Voters = searchResult.Voters;
			_accessLogId = searchResult.AccessLogId;
		}

		public async Task LoadVoter(VoterSearchItem voter)
		{
			Loading = true;
			try
			{
				try
				{
					await VoterDataService.LoadVoter(voter.VoterRegistrationId, _accessLogId);
					VoterDataService.Persist();
					if (!VoterDataService.SearchedBoth)
						AlertHelper.SearchMessage();

					// navigate to proper page
					if (_destination == "location")
						await NavigationService.NavigateAsync("/MasterPage/NavigationPage/LocationTypePage");
					else if (_destination == "calendar")
						await NavigationService.NavigateAsync("/MasterPage/NavigationPage/ElectionCalendarPage");
					else if (_destination == "ballot")
						await NavigationService.NavigateAsync("/MasterPage/NavigationPage/BallotPage");
					else
						await NavigationService.NavigateAsync("/MasterPage/NavigationPage/VoterLandingPage");
				}
				catch (NotLiveException)
				{
					// goto main page and display somewhere
					await NavigationService.NavigateAsync("/MaintenancePage");
				}
			}
			finally
			{
				// This runs in finally so the busy indicator clears even when loading or
				// navigation throws and the error passes out to the caller.
				Loading = false;
			}
		}

		public VoterSearchItem[] Voters
		{
			get { return _voters; }
			set
			{
				_voters = value;
				RaisePropertyChanged(nameof(Voters));
			}
		}
	}
}
