/*
 * Shows one of two messages, chosen by the MessageType navigation parameter. "Inactive" gives the
 * inactive-voter text plus the last eligible election date; any other value gives the
 * must-vote-in-person text. Two commands lead either to the in-app registrar page or to the
 * external voter registration URL from settings.
 */
using System.Windows.Input;

using Prism.Navigation;

using Unity;

using BELSARIX.Services;

namespace BELSARIX.ViewModels
{
    public class MessageDetailViewModel : BaseViewModel
    {
        internal const string MESSAGE_TYPE = "MessageType";
        private bool _isActiveMessage;
        private string _title;
        private string _lastEligibleElection;

        [Dependency]
        public ISettingsService SettingsService { private get; set; }

        /// <summary>
        /// Relative path that stacks a master page, a navigation page and the registrar page on the
        /// current stack.
        /// </summary>
        public ICommand GoToRegistrar => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("MasterPage/NavigationPage/RegistrarPage")));
        public ICommand UpdateAddress => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.VoterRegistrationUrl))));

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            string messageType = parameters.GetValue<string>(MESSAGE_TYPE);
            // The comparison is exact and case-sensitive, so "inactive" falls into the else
            // branch.
            if (messageType == "Inactive")
            {
                Title = "Voter Inactive";
                IsActiveMessage = true;
                // Needs VoterDataService.Voter to be non-null. A date is formatted with the
                // current culture's short date pattern; a missing date shows the bracketed
                // placeholder text instead.
                LastEligibleElection = VoterDataService.Voter.LastEligibleElectionDate.HasValue ? VoterDataService.Voter.LastEligibleElectionDate.Value.ToShortDateString() : "[election date not found]";
            }
            else
            {
                // LastEligibleElection is not set in this branch and keeps its prior value, null
                // on a fresh instance.
                Title = "Must Vote In Person";
                IsActiveMessage = false;
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged();
            }
        }

        public bool IsActiveMessage
        {
            get => _isActiveMessage;
            set
            {
                _isActiveMessage = value;
                RaisePropertyChanged();
            }
        }

        public string LastEligibleElection
        {
            get => _lastEligibleElection;
            set
            {
                _lastEligibleElection = value;
                RaisePropertyChanged();
            }
        }
    }
}
