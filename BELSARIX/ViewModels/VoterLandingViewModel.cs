/*
 * Extends the voter detail screen into a hub page. In addition to the inherited fields, it shows
 * the voter's status and whether the search used both zip code and birthdate. Its commands either
 * navigate relatively to sibling pages or open external links whose addresses come from the
 * settings service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BELSARIX.Infrastructure;
using BELSARIX.Services;
using Prism.Navigation;
using Unity;

namespace BELSARIX.ViewModels
{
	public class VoterLandingViewModel : VoterDetailViewModel
	{
		string _status;
		bool _searchedBoth;

		[Dependency] public ISettingsService SettingsService { private get; set; }

		public override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);

			var voter = VoterDataService.Voter;
			Status = voter.Status;
			// These values are copied once here, so later changes in the service appear only when
			// the page is initialized again.
			SearchedBoth = VoterDataService.SearchedBoth;
		}

		public ICommand Ballot => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("../BallotPage")));
		public ICommand PollingLocation => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("../LocationTypePage")));
		public ICommand Districts => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("../DistrictsPage")));
		public ICommand ElectedOfficials => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("../OfficialsPage")));
		public ICommand Registrar => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("../RegistrarPage")));

		/// <summary>
		/// Each external link is parsed with new Uri when tapped, so a malformed setting throws
		/// inside Try rather than at startup.
		/// </summary>
		public ICommand ChangeRegistration => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.VoterRegistrationUrl))));
		public ICommand RequestBallot => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.RequestBallotUrl))));
		public ICommand CheckAbsentee => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.CheckAbsenteeUrl))));
		public ICommand CheckProvisional => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.CheckProvisionalUrl))));
		public ICommand Notifications => new AsyncCommand(() => Try(LoadNotifications));

		public ICommand FullWebsite => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.FullWebsiteUrl))));
		public ICommand ElectionCalendar => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("../ElectionCalendarPage")));
		public ICommand ElectionResults => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.ResultsUrl))));

		public string Status
		{
			get { return _status; }
			set
			{
				_status = value;
				RaisePropertyChanged(nameof(Status));
			}
		}

		public bool SearchedBoth
		{
			get { return _searchedBoth; }
			set { _searchedBoth = value; RaisePropertyChanged(nameof(SearchedBoth)); }
		}

		/// <summary>
		/// Notifications require a search made with both zip code and birthdate; otherwise an
		/// explanation page is shown instead. Subscription info is fetched from the server first,
		/// and the loading flag is cleared in finally before navigating on.
		/// </summary>
		async Task LoadNotifications()
		{
			if (!SearchedBoth)
			{
				await NavigationService.NavigateAsync("../NotificationsUnavailablePage");
				return;
			}

			Loading = true;
			try
			{
				try
				{
					await VoterDataService.GetSubscriptionInfo(goToServer: true);
				}
				catch (NotLiveException)
				{
					// goto main page and display somewhere
					await NavigationService.NavigateAsync("/MaintenancePage");
					// Returning here skips the notifications navigation below after the
					// maintenance redirect, and the finally block still clears the loading flag.
					return;
				}
			}
			finally
			{
				Loading = false;
			}

			await NavigationService.NavigateAsync("../NotificationsPage");
		}
	}
}
