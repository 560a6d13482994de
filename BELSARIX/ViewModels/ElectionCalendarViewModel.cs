/*
 * Lists upcoming elections and lets the user reveal their key dates or add them to the device
 * calendar. Initialize starts InitAsync through Try, which loads the elections from
 * VoterDataService.GetCalendar into Elections, or moves to the maintenance page when the service
 * reports it is not live. The add commands run AddEvent or AddElection inside Try, and both lead
 * into AddCalendarEvent. AddCalendarEvent obtains calendar permissions, writes the event and
 * reports the outcome in an alert. The show commands toggle one date group on an election and
 * scroll to the bottom when Show returns true for the last election.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELSARIX.Models;
using BELSARIX.Services;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace BELSARIX.ViewModels
{
    public class ElectionCalendarViewModel : BaseViewModel
    {
        private CalendarElection[] _elections;

        [Unity.Dependency]
        internal ICalendarService CalendarService { private get; set; }

        [Unity.Dependency]
        internal IDevicePermissionsService DevicePermissionsService { private get; set; }

        /// <summary>
        /// Each read of a command property builds a new command instance; Try ignores the call
        /// while Loading is true.
        /// </summary>
        public ICommand AddEventCommand => new AsyncCommand<CalendarEvent> (x => Try (AddEvent, x));

        public ICommand AddElectionCommand => new AsyncCommand<CalendarElection>(x => Try(AddElection, x));

        public ICommand ShowEarlyCommand => new Command(x => ShowDates((CalendarElection)x, ScheduledEventType.EarlyVotingDate));

        public ICommand ShowMailCommand => new Command(x => ShowDates((CalendarElection)x, ScheduledEventType.MailBallotDeadline));

        public ICommand ShowRegistrationCommand => new Command(x => ShowDates((CalendarElection)x, ScheduledEventType.RegistrationDeadline));

        public ICommand GoToBallotCommand => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("MasterPage/NavigationPage/BallotPage")));

        /// <summary>
        /// Delegates the toggle to the election. The scroll is posted to the main thread after a
        /// brief sleep, and ScrollPageToBottom pulses ScrollToBottom true then false, so a bound
        /// behavior sees a change every time.
        /// </summary>
        protected void ShowDates(CalendarElection election, ScheduledEventType eventType)
        {
            var toggling = election.Show(eventType);
            if (toggling && election == _elections.Last())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    System.Threading.Thread.Sleep(10);
                    ScrollPageToBottom();
                });
            }
        }

        protected async Task AddEvent(CalendarEvent e)
        {
            // Title example: a description of "Early Voting Begins" with an election date of 3
            // November gives "Early Voting Begins - 11/03 Election".
            await AddCalendarEvent(e.EventDate, $"{e.MobileDescription} - {e.ElectionDate:MM/dd} Election");
        }
        protected async Task AddElection(CalendarElection election)
        {
            await AddCalendarEvent(election.ElectionDate, "Election Day");
        }

        /// <summary>
        /// Write permission is asked first and read permission only if write was granted; refusing
        /// either shows the Permission Needed alert instead. A status outside the three handled
        /// cases throws, and under Try that ends as the application-error alert.
        /// </summary>
        protected async Task AddCalendarEvent(DateTime eventDate, string eventTitle)
        {
            var granted = await DevicePermissionsService.CheckOrRequestPermission<CalendarWrite>();
            if (granted)
                granted = await DevicePermissionsService.CheckOrRequestPermission<CalendarRead>();

            if (granted)
            {
                var addStatus = CalendarService.AddEvent(eventDate, eventTitle);
                string statusTitle, statusMessage;
                switch (addStatus)
                {
                    case AddEventStatus.Success:
                        statusTitle = "Calendar Event Added";
                        statusMessage = "Calendar event has been added";
                        break;
                    case AddEventStatus.NoDefaultCalendar:
                        statusTitle = "Calendar Event Failed";
                        statusMessage = "Default calendar not found. Set up a calendar through the Calendar App and try again.";
                        break;
                    case AddEventStatus.EventExists:
                        statusTitle = "Calendar Event";
                        statusMessage = "Event already exists in your calendar";
                        break;
                    default:
                        throw new Exception($"AddEventStatus {addStatus} not handled");
                }

                AlertHelper.DisplayAlert(statusTitle, statusMessage);
            }
            else
            {
                AlertHelper.DisplayAlert("Permission Needed", "Permission is needed to write the event to your calendar. Grant permission when prompted or through settings.");
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Not awaited, so Initialize returns before the elections arrive.
            Try(InitAsync);
        }

        async Task InitAsync ()
        {
            // Loading stays true until the calendar loads; meanwhile every Try-wrapped command on
            // this view model returns without running.
            Loading = true;

            try
            {
                Elections = await VoterDataService.GetCalendar();
                Loading = false;
            }
            catch (BELSARIX.Infrastructure.NotLiveException)
            {
                await NavigationService.NavigateAsync("/MaintenancePage");
            }
        }

        public CalendarElection[] Elections
        {
            get => _elections;
            set
            {
                _elections = value;
                RaisePropertyChanged(nameof(Elections));
            }
        }
    }
}
