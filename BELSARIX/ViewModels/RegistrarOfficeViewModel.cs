/*
 * Extends the map page with the registrar office's phone number, taken from the same Location
 * after the base class has filled in the address and map.
 */
using System.Windows.Input;

using Prism.Navigation;

using BELSARIX.Models;

namespace BELSARIX.ViewModels
{
    public class RegistrarOfficeViewModel : MapViewModelBase
    {
        private string _phone;

        public ICommand PhoneClicked => new AsyncCommand(() => Try(() => OpenPhone(_phone)));

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // _location is assigned inside base.Initialize, so this line must follow that call.
            Phone = _location.Phone;
        }

        public string Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                RaisePropertyChanged();
            }
        }
    }
}
