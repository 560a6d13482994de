/*
 * Shows one Location that arrives in the navigation parameters. Initialize reads the location,
 * copies its text fields into bindable properties, then asks the map service for two things: a
 * static map image path and a directions URL. The image path is resolved against the settings
 * service's API base URI and becomes the bound image source. The directions URL is kept for the
 * DirectionsClicked command. Subclasses can read _location and _directionsUrl once base.Initialize
 * has returned.
 */
using System;

using Unity;
using DependencyAttribute = Unity.DependencyAttribute;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

using BELSARIX.Services;
using BELSARIX.Models;

namespace BELSARIX.ViewModels
{
    public class MapViewModelBase : BaseViewModel
    {
        private string _name;
        private string _address1;
        private string _address2;
        private string _cityStateZip;
        private ImageSource _googleMapImage;
        private string _title;
        private string _buildingName;
        /// <summary>
        /// Protected so subclasses can read extra fields, such as the phone, after base.Initialize.
        /// It stays null until Initialize runs.
        /// </summary>
        protected Location _location;
        /// <summary>
        /// Set only in SetMapAndDirections and opened later by DirectionsClicked.
        /// </summary>
        protected Uri _directionsUrl;

        public const string PARAMETER_LOCATION = "location";

        [Dependency] public ISettingsService SettingsService { private get; set; }
        [Dependency] public IMapService MapService { private get; set; }

        /// <summary>
        /// A fresh command is built on every read of this property. It opens whatever
        /// _directionsUrl holds at the moment it runs, not when it was created.
        /// </summary>
        public System.Windows.Input.ICommand DirectionsClicked => new AsyncCommand(() => Try(() => OpenExternalUri(_directionsUrl)));

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The location parameter is required, because the next lines dereference it without a
            // check.
            _location = parameters.GetValue<Location>(PARAMETER_LOCATION);

            Name = _location.Name;
            BuildingName = _location.BuildingName;
            Address1 = _location.Address1;
            Address2 = _location.Address2;
            CityStateZip = _location.CityStateZip;
            Title = _location.Title;

            // Runs after the text fields are copied. The map and directions both depend on the
            // same Location and on both injected services being set.
            SetMapAndDirections(_location);
        }

        private void SetMapAndDirections(Location location)
        {
            // The Uri(base, relative) constructor combines the map service's request path with
            // ApiUri. A path that starts with "/" replaces any path already on ApiUri.
            var googleMapImageUri = new Uri(SettingsService.ApiUri, MapService.GetImageRequestPath(location));
            GoogleMapImage = ImageSource.FromUri(googleMapImageUri);
            _directionsUrl = MapService.GetDirectionsUrl(location);
        }

        public ImageSource GoogleMapImage
        {
            get => _googleMapImage;
            set
            {
                _googleMapImage = value;
                RaisePropertyChanged();
            }
        }

        public string BuildingName
        {
            get => _buildingName;
            set
            {
                _buildingName = value;
                RaisePropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged();
            }
        }

        public string Address1
        {
            get => _address1;
            set
            {
                _address1 = value;
                RaisePropertyChanged();
            }
        }

        public string Address2
        {
            get => _address2;
            set
            {
                _address2 = value;
                RaisePropertyChanged();
            }
        }

        public string CityStateZip
        {
            get => _cityStateZip;
            set
            {
                _cityStateZip = value;
                RaisePropertyChanged();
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
    }
}
