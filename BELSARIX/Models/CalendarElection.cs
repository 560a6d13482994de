using System;
using System.Linq;
using Prism.Mvvm;

namespace BELSARIX.Models
{
    public enum ScheduledEventType
    {
        EarlyVotingDate,
        MailBallotDeadline,
        RegistrationDeadline
    }

    public class CalendarEvent
    {
        public ScheduledEventType EventType { get; set; }
        public DateTime EventDate { get; set; }
        public DateTime ElectionDate { get; set; }
        public string MobileDescription { get; set; }
    }

    /// <summary>
    /// An election with its scheduled dates; the dates of one type at a time are shown.
    /// </summary>
    public class CalendarElection : BindableBase
    {
        ScheduledEventType? _shownType;
        CalendarEvent[] _shownEvents = new CalendarEvent[0];

        public string Name { get; set; }
        public DateTime ElectionDate { get; set; }
        public CalendarEvent[] Events { get; set; }

        public CalendarEvent[] ShownEvents
        {
            get => _shownEvents;
            private set
            {
                _shownEvents = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shows the dates of that type, or hides them when they are shown; true when turned on.
        /// </summary>
        public bool Show(ScheduledEventType type)
        {
            _shownType = _shownType == type ? (ScheduledEventType?)null : type;
            ShownEvents = Events.Where(x => x.EventType == _shownType).ToArray();
            return _shownType.HasValue;
        }
    }
}
