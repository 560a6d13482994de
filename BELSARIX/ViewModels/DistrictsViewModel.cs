/*
 * Exposes the current voter's districts for binding; Initialize copies
 * VoterDataService.Voter.Districts once, and each assignment raises a change notification.
 */
using BELSARIX.Models;
using Prism.Navigation;

namespace BELSARIX.ViewModels
{
  public class DistrictsViewModel : BaseViewModel
  {
    private District[] _districts;

    public override void Initialize(INavigationParameters parameters)
    {
      base.Initialize(parameters);

      Districts = VoterDataService.Voter.Districts;
    }

    public District[] Districts
    {
      get => _districts;
      set
      {
        _districts = value;
        RaisePropertyChanged(nameof(Districts));
      }
    }
  }
}
