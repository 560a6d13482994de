/*
 * Lists registrar offices, each registrar being a group of offices with identifiers. At first the
 * list holds only the voter's own registrar; ShowAll replaces it with every registrar from the
 * data service and hides the button. Choosing an office builds a Location from that office and
 * opens the registrar office page, passing the Location under MapViewModelBase's location key.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Prism.Navigation;

using BELSARIX.Models;
using BELSARIX.Infrastructure;

namespace BELSARIX.ViewModels
{
    public class RegistrarViewModel : BaseViewModel
    {
        private Registrar[] _registrars;
        private bool _showAllButton;

        /// <summary>
        /// The tapped office's identifier is passed through Try into LoadMap.
        /// </summary>
        public ICommand Map => new AsyncCommand<string>(identifier => Try(LoadMap, identifier));
        public ICommand ShowAll => new AsyncCommand(() => Try(LoadAll));
        public ICommand PhoneClicked => new AsyncCommand<string>(phone => Try(() => OpenPhone(phone)));
        public ICommand EmailClicked => new AsyncCommand<string>(email => Try(() => OpenEmail(email)));

        private async Task LoadMap(string identifier)
        {
            // First throws InvalidOperationException if no group contains the identifier. The
            // following Single also throws if two offices in the group share it.
            var parishOffices = _registrars.First(r => r.Any(o => o.Identifier == identifier));
            var parishName = parishOffices.ParishName;
            var office = parishOffices.Single(x => x.Identifier == identifier);
            
            // Only these fields are filled. Address2 is not set here, and the map service receives
            // this whole object to build the image path and directions.
            var location = new Location()
            {
                Title = "Registrar of Voters",
                Name = parishName + " Registrar of Voters",
                BuildingName = office.PhysicalAddress.BuildingName,
                Address1 = office.PhysicalAddress.Address1,
                City = office.PhysicalAddress.City,
                ZipCode = office.PhysicalAddress.ZipCode,
                Latitude = office.Latitude,
                Longitude = office.Longitude,
                MappingAddress = office.MappingAddress,
                Phone = office.Phone
            };

            var navigationParameters = new NavigationParameters
            {
                { BELSARIX.ViewModels.MapViewModelBase.PARAMETER_LOCATION, location }
            };

            await NavigationService.NavigateAsync("RegistrarOfficePage", navigationParameters);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The voter's single registrar is wrapped in an array, so the view binds to the same
            // array shape before and after ShowAll.
            Registrars = new[] { VoterDataService.Voter.Registrar };
            ShowAllButton = true;
        }

        private async Task LoadAll()
        {
            try
            {
                Loading = true;
                try
                {
                    Registrars = await VoterDataService.GetAllRegistrars();
                    // Hidden only after the full list has loaded. On NotLiveException the button
                    // stays visible.
                    ShowAllButton = false;
                }
                catch(NotLiveException)
                {
                    await NavigationService.NavigateAsync("/MaintenancePage");
                    // The finally still clears Loading after this return.
                    return;
                }
            }
            finally
            {
                Loading = false;
            }
        }

        public Registrar[] Registrars
        {
            get => _registrars;
            set
            {
                _registrars = value;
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
