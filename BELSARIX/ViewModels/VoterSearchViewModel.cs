/*
 * Runs the voter search form. First and last name are required, plus either a five-character zip
 * code or a valid month/year birthdate. Each property setter revalidates itself, and ValidateAll
 * reassigns every property to rerun those checks before a search. The result decides the flow: an
 * alert for too many or no matches, a direct load and navigation for a single match, or a choice
 * page carrying the results and destination for several.
 */
using BELSARIX.Controls;
using BELSARIX.Infrastructure;
using BELSARIX.Services;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using DependencyAttribute = Unity.DependencyAttribute;
using Xamarin.Forms;

namespace BELSARIX.ViewModels
{
	public class VoterSearchViewModel : BaseValidationViewModel
	{
		string _firstName;
		string _lastName;
		string _zipCode;
		DateTime _birthdate;
		string _destination;
		bool _setDateFocus;

		public VoterSearchViewModel()
		{
			if (Application.Current.Properties.ContainsKey("deviceToken"))
				FirstName = (string)Application.Current.Properties["deviceToken"];
		}

		[Dependency] public SearchService SearchService { private get; set; }
		[Dependency] public IPlatformProperties PlatformProperties { private get; set; }

		public Command ZipCodeReturned => new Command(() =>
		{
			// If iOS, switch focus from ZipCode to Birthdate when return is pressed (on Zipcode)
			// seems to work smoother if change focus back to zip right after (on those, Birthdate pickers focus was lost if the zip focus was left on)
			if (PlatformProperties.Platform == Models.Platform.iOS)
			{
				// change focus
				SetDateFocus = true;
				// Pulses the flag: two change notices are raised and it ends false, so the next
				// return press changes it again.
				SetDateFocus = false;
			}
		});

		public bool SetDateFocus
		{
			get { return _setDateFocus; }
			set
			{ 
				_setDateFocus = value;
				RaisePropertyChanged(nameof(SetDateFocus));
			}
		}

		public AsyncCommand Search => new AsyncCommand(() => Try(SearchForVoter));
		public AsyncCommand Cancel => new AsyncCommand(() => Try(() => NavigationService.GoBackAsync()));

		public override void Initialize(INavigationParameters parameters)
		{
			// An absent or non-string value leaves _destination null, which later routes to the
			// voter landing page.
			_destination = parameters["destination"] as string;
		}

		protected async Task SearchForVoter()
		{
			// Validation runs before Loading is set, so an invalid form returns without showing
			// the busy state.
			ValidateAll();
			if (HasErrors)
			{
				return;
			}

			Loading = true;

			// This is set before the call, so it already reflects this search even if the search
			// throws.
			VoterDataService.SearchedBoth = MonthYearPicker.IsValidDate(Birthdate) && !string.IsNullOrWhiteSpace(ZipCode);
			try
			{
				try
				{
					// Birth month and year are sent only for a date the picker treats as valid;
					// otherwise both are null, so an unset birthdate is not searched on.
					var result = await SearchService.SearchVoters(FirstName, LastName, ZipCode,
						MonthYearPicker.IsValidDate(Birthdate) ? Birthdate.Month : (int?)null,
						MonthYearPicker.IsValidDate(Birthdate) ? Birthdate.Year : (int?)null);

					// This is checked first, so a search over the limit shows the alert even when
					// some voters were returned.
					if (result.MaxResultsExceeded)
					{
						AlertHelper.DisplayAlert("Voter Search", "Too many results; please refine your search");
					}
					else if (!result.Voters.Any())
					{
						AlertHelper.DisplayAlert("Voter Search", "No voter found");
					}
					else if (result.Voters.Length == 1)
					{
						// only one person, so load that person
						await VoterDataService.LoadVoter(result.Voters[0].VoterRegistrationId, result.AccessLogId);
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
					else if (result.Voters.Length > 1)
					{
						// list of people to select off of
						var navigationParameters = new NavigationParameters();
						navigationParameters.Add("searchResults", result);
						navigationParameters.Add("destination", _destination);
						await NavigationService.NavigateAsync("VoterChoicePage", navigationParameters);
					}
				}
				catch (NotLiveException)
				{
					// goto main page and display somewhere
					await NavigationService.NavigateAsync("/MaintenancePage");
				}
			}
			finally
			{
				Loading = false;
			}
		}

		public string FirstName
		{
			get { return _firstName; }
			set
			{
				_firstName = value;
				Validate(() => !string.IsNullOrWhiteSpace(_firstName), "First name is required.", nameof(FirstName));
				RaisePropertyChanged(nameof(FirstName));
			}
		}

		public string LastName
		{
			get { return _lastName; }
			set
			{
				_lastName = value;
				Validate(() => !string.IsNullOrWhiteSpace(_lastName), "Last name is required.", nameof(LastName));
				RaisePropertyChanged(nameof(LastName));
			}
		}

		public string ZipCode
		{
			get { return _zipCode; }
			set
			{
				_zipCode = value;
				// The Birthdate setter checks the same either-or rule under its own name, and
				// ValidateAll reruns both. For example, "7080" fails the second rule, while an
				// empty zip passes it and relies on the birthdate.
				Validate(() => !string.IsNullOrWhiteSpace(_zipCode) || MonthYearPicker.IsValidDate(Birthdate), "Zip or Birthdate is required.", nameof(ZipCode));
				Validate(() => string.IsNullOrWhiteSpace(_zipCode) || _zipCode.Length == 5, "Invalid zip code.", nameof(ZipCode));
				RaisePropertyChanged(nameof(ZipCode));
			}
		}

		public DateTime Birthdate
		{
			get { return _birthdate; }
			set
			{
				_birthdate = value;
				Validate(() => !string.IsNullOrWhiteSpace(_zipCode) || MonthYearPicker.IsValidDate(Birthdate), "Zip or Birthdate is required.", nameof(Birthdate));
				RaisePropertyChanged(nameof(Birthdate));
			}
		}

		protected override void ValidateAll()
		{
			// Self-assignment reruns each setter's validation and change notice. ZipCode is
			// reassigned before Birthdate, and each reads the other's current value.
			FirstName = FirstName;
			LastName = LastName;
			ZipCode = ZipCode;
			Birthdate = Birthdate;
		}
	}
}
