/*
 * Shows the trace service's collected debug messages; Initialize copies TraceService.DebugMessages
 * into an array once, so messages traced after this page opens do not appear.
 */
using System.Linq;
using Prism.Navigation;

namespace BELSARIX.ViewModels
{
  public class DebugViewModel : BaseViewModel
  {
    private string[] _messages;

    public string[] Messages
    {
      get => _messages;
      set
      {
        _messages = value;
        RaisePropertyChanged(nameof(Messages));
      }
    }

    public override void Initialize(INavigationParameters parameters)
    {
      base.Initialize(parameters);

      Messages = TraceService.DebugMessages.ToArray();
    }
  }
}
