/*
 * Shows one voting location's dates, election type, hours and hours note, and links to the
 * what-to-bring page. MapViewModelBase initializes first, then the four strings are copied from
 * its _location field once; they are not refreshed if _location changes later.
 */
using System;
using System.Windows.Input;
using BELSARIX.Models;
using Prism.Navigation;

namespace BELSARIX.ViewModels
{
  public class LocationViewModel : MapViewModelBase
  {
    private string _datesOpen;
    private string _electionType;
    private string _hoursOpen;
    private string _hoursNote;

    public override void Initialize(INavigationParameters parameters)
    {
      // Must run before the copies below, which read _location as the base left it.
      base.Initialize(parameters);

      DatesOpen = _location.DatesOpen;
      ElectionType = _location.ElectionType;
      HoursOpen = _location.HoursOpen;
      HoursNote = _location.HoursNote;

    }

    /// <summary>
    /// Navigation to the what-to-bring page runs inside Try, so failures become alerts instead of
    /// escaping the command.
    /// </summary>
    public ICommand WhatToBringClicked => new AsyncCommand(() => Try(() => ShowWhatToBring()));

    private async System.Threading.Tasks.Task ShowWhatToBring()
    {
      await NavigationService.NavigateAsync(nameof(BELSARIX.Views.WhatToBringPage));
    }

    public string DatesOpen
    {
      get => _datesOpen;
      set
      {
        _datesOpen = value;
        RaisePropertyChanged(nameof(DatesOpen));
      }
    }

    public string ElectionType
    {
      get => _electionType;
      set
      {
        _electionType = value;
        RaisePropertyChanged(nameof(ElectionType));
      }
    }

    public string HoursOpen
    {
      get => _hoursOpen;
      set
      {
        _hoursOpen = value;
        RaisePropertyChanged(nameof(HoursOpen));
      }
    }

    public string HoursNote
    {
      get => _hoursNote;
      set
      {
        _hoursNote = value;
        RaisePropertyChanged(nameof(HoursNote));
      }
    }


  }

}
