using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using BELSARIX.Services;
using Xamarin.Essentials;
using System.Windows.Input;
using System.Diagnostics;
using BELSARIX.Infrastructure;

namespace BELSARIX.ViewModels
{
  /// <summary>
  /// Shared base for the page view models: injected services, a loading guard, error handling for
  /// commands, and launchers for links, mail and phone.
  /// </summary>
  public abstract class BaseViewModel : BindableBase, IInitialize, INavigationAware, IDestructible
  {
    /// <summary>
    /// Static, so a color set by one view model is seen by every other view model.
    /// </summary>
    private static string _environmentColor = "#000000";
    private bool _loading;

    #region " services "
    [Unity.Dependency]
    public ITraceService TraceService { protected get; set; }

    [Unity.Dependency]
    public IAnalyticsService AnalyticsService { protected get; set; }

    [Unity.Dependency]
    public IAlertHelper AlertHelper { protected get; set; }

    [Unity.Dependency]
    public IVoterDataService VoterDataService { protected get; set; }

    [Unity.Dependency]
    public INavigationService NavigationService { protected get; set; }
    #endregion " services "


    public ICommand VoterInformation => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("../VoterDetailPage")));

    public string EnvironmentColor
    {
      // Outside production the page shows an environment color; in production the getter returns
      // null whatever was set.
      get => Config.Environment == Config.PRODUCTION ? null : _environmentColor;
      set
      {
        _environmentColor = value;
        RaisePropertyChanged(nameof(EnvironmentColor));
      }
    }

    public bool ProductionEnvironment => Config.Environment == Config.PRODUCTION;


    public bool Loading
    {
      get => _loading;
      set
      {
        _loading = value;
        RaisePropertyChanged(nameof(Loading));
      }
    }

    public async Task Try(Func<Task> task)
    {
      // This really is the same signature as below but lambdas don't auto-magically pick the right one.
      // https://stackoverflow.com/questions/50316463/lambda-with-optional-parameter-is-ambiguous-between-actiona-actionb-and-actio
      await Try<object>(obj => task.Invoke(), null);
    }

    /// <summary>
    /// Runs a command body at most once at a time: while Loading is true the call returns without
    /// running the task.
    /// </summary>
    public async Task Try<TParam>(Func<TParam, Task> task, TParam param)
    {
      if (Loading)
        return;

      try
      {
        await task.Invoke(param);
      }
      catch (NetworkException ex)
      {
        AlertHelper.NetworkError();
        TraceService.Trace($"NetworkException {ex.Message}, {ex.InnerException?.GetType().FullName} {ex.InnerException?.Message}");
        // Loading is reset here because a task that set it may have thrown before clearing it,
        // which would otherwise block every later Try.
        Loading = false;
      }
      catch (Exception e)
      {
        TraceService.Trace(e.Message);
        await AnalyticsService.TrackError(e);
        Loading = false;
        // Any other failure is traced and reported to analytics before the generic error alert is
        // shown.
        AlertHelper.ApplicationError();
      }
    }
    #region " External Launcher "
    public async Task OpenExternalUri(Uri uri)
    {
      if (uri == null)
        throw new ArgumentNullException(nameof(uri));

      await Launcher.OpenAsync(uri);
    }

    public async Task OpenEmail(string emailAddress)
    {
      if (emailAddress == null)
        throw new ArgumentNullException(nameof(emailAddress));

      await OpenExternalUri(new Uri($"mailto:{emailAddress}"));
    }

    /// <summary>
    /// Helper function to open a clickable phone number.
    /// </summary>
    public async Task OpenPhone(string phoneNumber)
    {
      if (phoneNumber == null)
        throw new ArgumentNullException(nameof(phoneNumber));

      await OpenExternalUri(new Uri($"tel:{phoneNumber}"));
    }
    #endregion " External Launcher "

    #region " Scrolling helpers"
    /// <summary>
    /// Setting true then false fires two change notifications, so the bound behavior scrolls each
    /// time and the flag is ready for the next call.
    /// </summary>
    protected void ScrollPageToBottom()
    {
      ScrollToBottom = true;
      ScrollToBottom = false;
    }

    /// <summary>
    /// Place in the ViewModel to scroll the view to the bottom.  In the Xaml for the page:
    /// 1: where the view is declared [xmlns:scroll="clr-namespace:BELSARIX.Extensions"]
    /// 2: near the end of the view [local:ScrollBehavior.ScrollToBottom="{Binding ScrollToBottom}"]
    /// </summary>
    public bool ScrollToBottom
    {
      get => _scrollToBottom;
      set
      {
        _scrollToBottom = value;
        RaisePropertyChanged(nameof(ScrollToBottom));
      }
    }
    private bool _scrollToBottom;

    /// <summary>
    /// Same true-then-false pulse as ScrollPageToBottom, for the top of the page.
    /// </summary>
    protected void ScrollPageToTop()
    {
      ScrollToTop = true;
      ScrollToTop = false;
    }

    /// <summary>
    /// Place in the ViewModel to scroll the view to the top.  In the Xaml for the page:
    /// 1: where the view is declared [xmlns:scroll="clr-namespace:BELSARIX.Extensions"]
    /// 2: near the end of the view [local:ScrollBehavior.ScrollToTop="{Binding ScrollToTop}"]
    /// </summary>
    public bool ScrollToTop
    {
      get => _scrollToTop;
      set
      {
        _scrollToTop = value;
        RaisePropertyChanged(nameof(ScrollToTop));
      }
    }
    private bool _scrollToTop;
    #endregion " Scrolling helpers "

    #region " Prism events "
    public virtual void Initialize(INavigationParameters parameters)
    {
    }

    public virtual void OnNavigatedFrom(INavigationParameters parameters)
    {
    }

    public virtual void OnNavigatedTo(INavigationParameters parameters)
    {
    }

    public virtual void Destroy()
    {
    }
    #endregion " Prism events "
  }
}
