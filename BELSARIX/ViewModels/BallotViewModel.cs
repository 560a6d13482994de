/*
 * Backs the ballot screen. On Initialize it fetches the voter's ballot, then either shows its
 * races or shows a message taken from settings, and restores any saved markings. Each candidate
 * tap then toggles a selection within that race's seat limit and saves the whole ballot's markings
 * through the storage service. InitAsync reads both injected services, so they must be set before
 * Initialize runs. A NotLiveException during loading sends the user to the maintenance page
 * instead.
 */
using Prism.Navigation;
using BELSARIX.Infrastructure;
using BELSARIX.Models;
using BELSARIX.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using DependencyAttribute = Unity.DependencyAttribute;
using Xamarin.Forms;

namespace BELSARIX.ViewModels
{
    public class BallotViewModel : BaseViewModel
    {
        private Ballot _ballot;
        private string _ballotMessage;
        private bool _showBallot;
        private string _electionDate;
        private Election[] _elections;

        [Dependency]
        public ISettingsService SettingsService { private get; set; }

        [Dependency]
        public IStorageService StorageService { get; set; }

        /// <summary>
        /// The getter builds a new command on every read, and that command hands the tapped
        /// candidate to SelectChoice through Try.
        /// </summary>
        public ICommand ChoiceSelected => new AsyncCommand<Candidate>((Candidate c) => Try(() => SelectChoice(c)));
        /// <summary>
        /// Only flips whether a referendum race's full text is visible; nothing is stored.
        /// </summary>
        public ICommand ReadMore => new Command<Race>(referendum => referendum.ReferendumTextVisible = !referendum.ReferendumTextVisible);

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Clears any message left from an earlier load before the new load starts.
            BallotMessage = null;
            Try(InitAsync);
        }

        private async Task InitAsync()
        {
            Loading = true;

            try
            {
                try
                {
                    Ballot = await VoterDataService.GetBallot();
                    // A ballot without an election date shows "Not Available" instead of a
                    // formatted date.
                    ElectionDate = Ballot.ElectionDate?.ToString("ddd, MMM d, yyyy") ?? "Not Available";
                    ShowBallot = Ballot.HasBallot;

                    // There are three outcomes: no election, races not yet published (an empty
                    // Races array), or a full ballot whose saved markings are restored.
                    if (!Ballot.HasBallot)
                    {
                        BallotMessage = SettingsService.BallotMessageNoElection;
                        ShowBallot = false;
                    }
                    else if (Ballot.Races.Length == 0)
                    {
                        BallotMessage = SettingsService.BallotMessageNotReady;
                        ShowBallot = false;
                    }
                    else
                    {
                        // Saved markings are looked up by election id, so a ballot with races but
                        // no id cannot be restored and is rejected.
                        if (!Ballot.ElectionId.HasValue)
                            throw new InvalidOperationException($"No election id but ballot style has a value? Reg {VoterDataService.Voter.VoterRegistrationId}");

                        Ballot.ImportMarkings(StorageService.GetBallotMarkings(Ballot.ElectionId.Value));
                    }
                }
                catch (NotLiveException)
                {
                    await NavigationService.NavigateAsync("/MaintenancePage");
                }
            }
            finally
            {
                // This runs even when the fetch throws or navigation happens, so the loading flag
                // is always reset.
                Loading = false;
            }
        }

        public async Task SelectChoice(Candidate candidate)
        {
            if (candidate == null || Ballot?.Races == null) return;

            // Single throws if the candidate is in no race or in more than one.
            var race = Ballot.Races.Single(x => x.Contains(candidate));

            // Deselecting is allowed in every race type.
            if (candidate.IsSelected)
            {
                candidate.IsSelected = false;
            }
            else
            {
                // A single-seat race acts like radio buttons, so a new pick replaces the old one.
                if (race.NumberToBeElected == 1)
                {
                    //uncheck previous selection, only one can be checked
                    race.ForEach(x => x.IsSelected = false);

                    candidate.IsSelected = true;
                }
                else
                {
                    // A multi-seat race caps the picks. With NumberToBeElected 3 and 3 already
                    // selected, the tap is ignored; with 2 selected, this candidate becomes the
                    // third.
                    int currentSelectionCount = race.Count(x => x.IsSelected);

                    if (currentSelectionCount < race.NumberToBeElected)
                        candidate.IsSelected = true;
                }
            }

            // save the modified ballot
            StorageService.SaveBallotMarkings(Ballot.ExportBallotMarkings());
        }

        public Election[] Elections
        {
            get => _elections;
            set
            {
                _elections = value;
                RaisePropertyChanged();
            }
        }

        public string ElectionDate
        {
            get => _electionDate;
            set
            {
                _electionDate = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowBallot
        {
            get => _showBallot;
            set
            {
                _showBallot = value;
                RaisePropertyChanged();
            }
        }

        public string BallotMessage
        {
            get => _ballotMessage;
            set
            {
                _ballotMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// SelectChoice changes markings on this same instance in place, so replacing it discards
        /// unsaved state.
        /// </summary>
        public Ballot Ballot
        {
            get => _ballot;
            set
            {
                _ballot = value;
                RaisePropertyChanged();
            }
        }
    }
}
