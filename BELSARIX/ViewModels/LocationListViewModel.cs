/*
 * Presents the voter's early-voting locations along with the early-voting period and notes for the
 * next election. Initialize reads everything from VoterDataService.Voter once, derives the
 * disclaimer from the locations and fills Period and Notes. Choosing a location navigates to the
 * location page with that location as a parameter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELSARIX.Models;
using Prism.Navigation;
using BELSARIX.Services;

namespace BELSARIX.ViewModels
{
  public class LocationListViewModel : BaseViewModel
  {
    private string _period;
    private string _notes;
    private Location[] _locations;
    private string _disclaimer;
    private bool _showDisclaimer;

    #region " Services "
    [Unity.Dependency]
    public ISettingsService SettingsService { private get; set; }
    #endregion " Services "

    public override void Initialize(INavigationParameters parameters)
    {
      base.Initialize(parameters);

      Locations = VoterDataService.Voter.EarlyVotinglocations;

      // The disclaimer appears when at least one location has IsROVBusinessOffice false; a list
      // made only of business offices hides it.
      ShowDisclaimer = Locations.Any(x => !x.IsROVBusinessOffice);
      if (ShowDisclaimer)
      {
        Disclaimer = "May be open limited dates.";
        // The second sentence is appended only when a next election exists, leaving two spaces
        // between the sentences.
        if (VoterDataService.Voter.NextElection != null)
        {
          Disclaimer += "  Select the location for details.";
        }
      }

      FormatEarlyVotingPeriod(VoterDataService.Voter.NextElection);
    }

    /// <summary>
    /// With no next election, Period and Notes are both set to null; otherwise Notes comes from the
    /// settings service rather than from the election.
    /// </summary>
    private void FormatEarlyVotingPeriod(Election nextElection)
    {
      if (nextElection != null)
      {
        Period = nextElection.EarlyVotingPeriod;
        Notes = SettingsService.EarlyVotingNotes;
      }
      else
      {
        Period = null;
        Notes = null;
      }
    }

    /// <summary>
    /// The location is passed under the "location" key, the same key LocationTypeViewModel uses
    /// when it opens LocationPage.
    /// </summary>
    public ICommand GoToLocation => new AsyncCommand<Location>((location) => Try(LoadLocation, location));

    public async Task LoadLocation(object location)
    {
      var navigationParameters = new NavigationParameters();
      navigationParameters.Add("location", location);

      await NavigationService.NavigateAsync(nameof(BELSARIX.Views.LocationPage), navigationParameters);
    }

    public Location[] Locations
    {
      get => _locations;
      set
      {
        _locations = value;
        RaisePropertyChanged(nameof(Locations));
      }
    }

    public string Period
    {
      get => _period;
      set
      {
        _period = value;
        RaisePropertyChanged(nameof(Period));
      }
    }

    public string Notes
    {
      get => _notes;
      set
      {
        _notes = value;
        RaisePropertyChanged(nameof(Notes));
      }
    }

    public string Disclaimer
    {
      get => _disclaimer;
      set
      {
        _disclaimer = value;
        RaisePropertyChanged(nameof(Disclaimer));
      }
    }

    public bool ShowDisclaimer
    {
      get => _showDisclaimer;
      set
      {
        _showDisclaimer = value;
        RaisePropertyChanged(nameof(ShowDisclaimer));
      }
    }
  }
}
