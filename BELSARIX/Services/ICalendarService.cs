/*
 * Adds a titled event on a date to the device calendar, reporting success or why not.
 */
using System;

namespace BELSARIX.Services
{
    public enum AddEventStatus
    {
        Success,
        NoDefaultCalendar,
        EventExists
    }

    public interface ICalendarService
    {
        AddEventStatus AddEvent(DateTime date, string title);
    }
}
