/*
 * Routes the voter to voting-location pages. Election day goes straight to the assigned location,
 * or shows an alert when none is known; early voting opens the single location directly, or opens
 * the list page otherwise.
 */
using BELSARIX.Models;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELSARIX.ViewModels
{
  public class LocationTypeViewModel : BaseViewModel
  { 
    public ICommand ElectionDay => new AsyncCommand(() => Try(() => {
        var location = VoterDataService.Voter.ElectionDayVotingLocation;
        if (location == null)
        {
          AlertHelper.DisplayAlert("Voting Location", "Your election day location is not currently available.");
          // Returns a completed task, so Try has nothing further to await after the alert.
          return Task.CompletedTask;
        }
        else
        {
          var navigationParameters = new NavigationParameters();
          navigationParameters.Add("location", location);
          return NavigationService.NavigateAsync(nameof(BELSARIX.Views.LocationPage), navigationParameters);
        }
      }));

    public ICommand Early => new AsyncCommand(() => Try(() => {
      // Only a count of exactly one takes the shortcut; zero or several locations both open the
      // list page.
      if (VoterDataService.Voter.EarlyVotinglocations.Length == 1)
      {
        // if there is only one location skip the list page.
        var location = VoterDataService.Voter.EarlyVotinglocations[0];
        var navigationParameters = new NavigationParameters();
        navigationParameters.Add("location", location);

        return NavigationService.NavigateAsync(nameof(BELSARIX.Views.LocationPage), navigationParameters);
      }
      else
      {
        return NavigationService.NavigateAsync(nameof(BELSARIX.Views.LocationListPage));
      }
    }));
  }
}
