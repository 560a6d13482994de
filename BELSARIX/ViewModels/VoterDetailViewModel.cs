/*
 * Shows the loaded voter's registration details and offers logout, message detail, voting location
 * and directions commands, each run inside Try. Initialize copies each field from the voter
 * service once into bindable properties. It substitutes placeholder text for a missing
 * ward/precinct or next election, and builds the location address and directions link only when an
 * election day location exists.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BELSARIX.Infrastructure;
using BELSARIX.Models;
using BELSARIX.Services;
using Prism.Navigation;
using Unity;

namespace BELSARIX.ViewModels
{
	public class VoterDetailViewModel : BaseViewModel
	{
		string _fullName;
		string _partyName;
		string _parishName;
		string _wardPrecinct;
		string _locationAddress;
		bool _isActive;
		int? _registrationNumber;
		DateTime? _registrationDate;
		string _nextElection;
		bool _firstTimeVoter;
		Uri _directionsUrl;

		[Dependency] public IMapService MapService { private get; set; }

		/// <summary>
		/// Clears the stored voter before navigating, and the absolute /MainPage path resets the
		/// navigation stack so the user cannot go back to this voter.
		/// </summary>
		public ICommand Logout => new AsyncCommand(() => Try(async () =>
		{
			await VoterDataService.ClearVoter();
			await NavigationService.NavigateAsync("/MainPage");
		}));

		public ICommand MessageDetail => new AsyncCommand<string>(parameter => Try(() => ShowMessageDetail(parameter)));

		public ICommand VotingLocation => new AsyncCommand(() => Try(() =>
		{
			var loc = VoterDataService.Voter.ElectionDayVotingLocation;
			// The location is read from the service when tapped, so a missing one shows an alert
			// instead of navigating with a null location.
			if (loc == null)
			{
				AlertHelper.DisplayAlert("Voting Location", "Your election day location is not currently available.");
				return Task.CompletedTask;
			}
			else
			{
				var parameters = new NavigationParameters
				{
					{ "location", loc }
				};
				return NavigationService.NavigateAsync("../LocationPage", parameters);
			}
		}));

		public ICommand VotingLocationDirections => new AsyncCommand(() => Try(() => 
		{
			// Opens the link that Initialize built once from the map service.
			return OpenExternalUri(_directionsUrl);
		}));

		public override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);
			var voter = VoterDataService.Voter;
			FullName = voter.FullName;
			PartyName = voter.PartyName;
			// Parish is dereferenced without a check, so the loaded voter must have one.
			ParishName = voter.Parish.Name;
			WardPrecinct = voter.WardPrecinct ?? "Not available";
			IsActive = voter.IsActive;
			RegistrationNumber = voter.RegistrationNumber;
			RegistrationDate = voter.RegistrationDate;
			FirstTimeVoter = voter.MustVoteInPerson;
			// The format gives the abbreviated day and month names, the day without padding and a
			// four-digit year, using the current culture.
			NextElection = "Your next election: " + (voter.NextElection == null ? "Not available" : voter.NextElection.ElectionDate.ToString("ddd, MMM d, yyyy"));

			var location = voter.ElectionDayVotingLocation;
			if (location != null)
			{
				// Lines are joined with CRLF so the label shows the address on several lines.
				LocationAddress = $"{location.BuildingName}\r\n{location.Address1}\r\n{location.CityStateZip}";
				_directionsUrl = MapService.GetDirectionsUrl(location);
			}
			else
			{
			}
		}

		async Task ShowMessageDetail(string messageType)
		{
			// run async so we don't get an error for trying to navigate while still processing another navigation event
			var navigationParameters = new NavigationParameters();
			navigationParameters.Add("MessageType", messageType);
			await NavigationService.NavigateAsync("MessageDetailPage", navigationParameters);
		}

		public string FullName
		{
			get { return _fullName; }
			set { _fullName = value; RaisePropertyChanged(nameof(FullName)); }
		}

		public string PartyName
		{
			get { return _partyName; }
			set { _partyName = value; RaisePropertyChanged(nameof(PartyName)); }
		}

		public string ParishName
		{
			get { return _parishName; }
			set { _parishName = value; RaisePropertyChanged(nameof(ParishName)); }
		}

		public string WardPrecinct
		{
			get { return _wardPrecinct; }
			set { _wardPrecinct = value; RaisePropertyChanged(nameof(WardPrecinct)); }
		}

		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; RaisePropertyChanged(nameof(IsActive)); RaisePropertyChanged(nameof(HasMessages)); }
		}

		public int? RegistrationNumber
		{
			get { return _registrationNumber; }
			set { _registrationNumber = value; RaisePropertyChanged(nameof(RegistrationNumber)); }
		}

		public DateTime? RegistrationDate
		{
			get { return _registrationDate; }
			set { _registrationDate = value; RaisePropertyChanged(nameof(RegistrationDate)); }
		}

		public bool FirstTimeVoter
		{
			get { return _firstTimeVoter; }
			set { _firstTimeVoter = value; RaisePropertyChanged(nameof(FirstTimeVoter)); RaisePropertyChanged(nameof(HasMessages)); }
		}

		/// <summary>
		/// True when the voter must vote in person or is inactive. It has no setter of its own, so
		/// the IsActive and FirstTimeVoter setters raise its change notice.
		/// </summary>
		public bool HasMessages => FirstTimeVoter || !IsActive;

		public string NextElection
		{
			get { return _nextElection; }
			set { _nextElection = value; RaisePropertyChanged(nameof(NextElection)); }
		}

		public string LocationAddress
		{
			get { return _locationAddress; }
			set { _locationAddress = value; RaisePropertyChanged(nameof(LocationAddress)); }
		}
	}
}
