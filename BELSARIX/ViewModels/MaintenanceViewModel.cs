/*
 * Holds the user on a maintenance or forced-update screen. Initialize shows a title and message
 * from settings. Unless an update is forced, it also starts a polling loop that fetches settings
 * every 30 seconds and navigates back to the main page once the site reports live. Leaving or
 * destroying the page cancels the shared token source, which ends the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BELSARIX.Services;
using BELSARIX.ViewModels;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace BELSARIX.ViewModels
{
    public class MaintenanceViewModel : BaseViewModel
    {
        private string _message;
        private string _title;
        private CancellationTokenSource _tokenSource;

        #region " services "
        [Unity.Dependency]
        public ISettingsService SettingsService { private get; set; }
        #endregion " services "

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // while booting up this page may require settings
            if (SettingsService.LastRetrieved.HasValue)
                EnvironmentColor = SettingsService.EnvironmentColor;

            // Not awaited. With ForceUpdate set, no token source is created, so the cancels in
            // OnNavigatedFrom and Destroy do nothing.
            StartInitialize();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            _tokenSource?.Cancel();
            base.OnNavigatedFrom(parameters);
        }

        public override void Destroy()
        {
            _tokenSource?.Cancel();
            base.Destroy();
        }

        async void StartInitialize()
        {
            ShowMessages();

            if (!SettingsService.ForceUpdate)
            {
                _tokenSource = new CancellationTokenSource();
                PollWebRequest(_tokenSource.Token);
            }
        }

        async void PollWebRequest(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // A true result means stay and wait; a cancelled delay throws
                // TaskCanceledException, which ends the loop.
                var stayHere = await CheckSettings();
                if (stayHere)
                {
                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(30), token);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }
                else
                {
                    // Cancelling first makes the while condition false, so the loop ends after
                    // this navigation instead of polling again.
                    _tokenSource.Cancel();
                    await NavigationService.NavigateAsync("/MainPage");
                }
            }
        }

        async Task<bool> CheckSettings()
        {
            try
            {
                await SettingsService.RetrieveSettingsAsync();
                return !SettingsService.IsLive;
            }
            catch (Exception)
            {
                // Any failure, network errors included, also counts as staying, so polling
                // continues until a fetch succeeds with IsLive true.
                return true;
            }
        }

        void ShowMessages()
        {
            // ForceUpdate takes precedence over maintenance; the maintenance message is whatever
            // site message the settings supplied.
            if (SettingsService.ForceUpdate)
            {
                Title = "Update Available";
                Message = "This version of the app is no longer supported, please download the latest version.";
            }
            else
            {
                Title = "Down for maintenance.";
                Message = SettingsService.SiteMessage;
            }
        }
    }
}
