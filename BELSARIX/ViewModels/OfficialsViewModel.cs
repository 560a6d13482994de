/*
 * Loads the voter's offices and officials from the data service when the page initializes. It
 * offers phone and email actions and a link to a full external list of officials. ShowAllButton
 * starts false and turns true only after a successful load, so the link stays hidden if the
 * service is in maintenance or the load fails.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Unity;
using Prism.Navigation;

using BELSARIX.Services;
using BELSARIX.Models;
using BELSARIX.Infrastructure;

namespace BELSARIX.ViewModels
{
    public class OfficialsViewModel : BaseViewModel
    {
        private Offices _offices;
        private bool _showAllButton = false;

        [Dependency]
        public ISettingsService SettingsService { private get; set; }

        public ICommand PhoneClicked => new AsyncCommand<string>(phone => Try(() => OpenPhone(phone)));
        public ICommand EmailClicked => new AsyncCommand<string>(email => Try(() => OpenEmail(email)));
        /// <summary>
        /// Appends the voter's parish id to AllOfficialsUrl; for example, a settings value ending
        /// in "/" and parish id 17 give a URL ending "/17". This needs Voter and Parish to be
        /// non-null when the command runs.
        /// </summary>
        public ICommand ShowAllOfficials => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.AllOfficialsUrl + VoterDataService.Voter.Parish.Id.ToString()))));

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Not awaited, so Offices is still null when Initialize returns.
            Try(InitAsync);
        }

        private async Task InitAsync()
        {
            Loading = true;
            try
            {
                try
                {
                    Offices = await VoterDataService.GetOfficesAndOfficials();
                    // Set after Offices is assigned, so the link only appears alongside loaded
                    // data.
                    ShowAllButton = true;
                }
                catch (NotLiveException)
                {
                    await NavigationService.NavigateAsync("/MaintenancePage");
                    // The return leaves ShowAllButton false; the finally still clears Loading.
                    return;
                }
            }
            finally
            {
                Loading = false;
            }
        }

        public Offices Offices
        {
            get => _offices;
            set
            {
                _offices = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowAllButton
        {
            get => _showAllButton;
            set
            {
                _showAllButton = value;
                RaisePropertyChanged();
            }
        }
    }
}
