/*
 * Adds an all-day event to the device's primary visible calendar through the Android calendar
 * content provider. AddEvent checks the context and its ContentResolver, finds the calendar id
 * with GetDefaultCalendarId, rejects duplicates with CalendarEventExists, and only then inserts.
 * The insert and the duplicate query both encode the date with GetCalendarDateFormat, so a stored
 * start and the searched start match for the same day. Outcomes are returned as an AddEventStatus;
 * only a missing context or resolver throws.
 */
using System;
using Android.Content;
using BELSARIX.Services;

namespace BELSARIX.Droid
{
    public class AndroidCalendarService : ICalendarService
    {
        /// <summary>
        /// Supplies the ContentResolver for every query and insert; it is only null-checked inside
        /// AddEvent, so the private helpers rely on AddEvent running those checks first.
        /// </summary>
        private Context _context;

        public AndroidCalendarService(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns NoDefaultCalendar when no visible primary calendar exists, EventExists when that
        /// calendar already holds an event with the same start and title, and Success after the
        /// insert; the value returned by Insert is not inspected.
        /// </summary>
        public AddEventStatus AddEvent(DateTime date, string title)
        {
            if (_context == null) throw new InvalidOperationException("null Context in AddEvent.");
            if (_context.ContentResolver == null) throw new InvalidOperationException("null ContentResolver in AddEvent.");

            string defaultCalendarId = GetDefaultCalendarId();
            if (defaultCalendarId == null)
            {
                return AddEventStatus.NoDefaultCalendar;
            }

            // The match is exact on calendar id, start value and title, so the same title on
            // another day, or a title differing only in case or spacing, is inserted again.
            if (CalendarEventExists(defaultCalendarId, date, title))
            {
                return AddEventStatus.EventExists;
            }

            var values = new ContentValues();
            values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId, defaultCalendarId);
            values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Title, title);
            values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Availability, 1);
            // All-day event spanning one day: it starts at UTC midnight of the date and ends at
            // UTC midnight of the following day, e.g. 0 ms to 86,400,000 ms for the epoch day.
            values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.AllDay, 1);
            values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Dtstart, GetCalendarDateFormat(date));
            values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Dtend, GetCalendarDateFormat(date.AddDays(1.0)));
            // UTC matches the UTC midnights produced by GetCalendarDateFormat for start and end.
            values.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.EventTimezone, "UTC");
            
            _context.ContentResolver.Insert(Android.Provider.CalendarContract.Events.ContentUri, values);

            return AddEventStatus.Success;
        }

        /// <summary>
        /// Returns the _id of the first calendar that is both visible and primary, or null when
        /// none match; with no sort order given, the provider decides which row comes first when
        /// several match.
        /// </summary>
        private string GetDefaultCalendarId()
        {
            string[] fields = { "_id", "calendar_displayName", "account_name" };
            string primaryCalendarQuery = "visible = 1 AND isPrimary = 1";
            using var calendarCursor = _context.ContentResolver.Query(Android.Provider.CalendarContract.Calendars.ContentUri, fields, primaryCalendarQuery, null, null);

            if (calendarCursor.Count == 0)
            {
                return null;
            }
            else
            {
                // A new cursor sits before its first row, so it must be moved before reading;
                // column 0 is _id, the first entry in fields.
                calendarCursor.MoveToFirst();
                return calendarCursor.GetString(0);
            }
        }

        /// <summary>
        /// Returns true when the calendar has any event with this start value and title; the values
        /// go in as ? arguments, so the title is never spliced into the selection text. Dtend is
        /// fetched but plays no part in the filter.
        /// </summary>
        private bool CalendarEventExists(string calendarId, DateTime date, string title)
        {
            string[] fields = { Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId, Android.Provider.CalendarContract.Events.InterfaceConsts.Title, Android.Provider.CalendarContract.Events.InterfaceConsts.Dtstart, Android.Provider.CalendarContract.Events.InterfaceConsts.Dtend };
            string eventsCalendarQuery = $"{Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId} = ? AND {Android.Provider.CalendarContract.Events.InterfaceConsts.Dtstart} = ? AND {Android.Provider.CalendarContract.Events.InterfaceConsts.Title} = ?";
            // The millisecond start is passed as its decimal string, the form selection arguments
            // take.
            string[] selectArgs = { calendarId, GetCalendarDateFormat(date).ToString(), title };
            using var eventsCursor = _context.ContentResolver.Query(Android.Provider.CalendarContract.Events.ContentUri, fields, eventsCalendarQuery, selectArgs, null);

            return eventsCursor.Count > 0;
        }

        /// <summary>
        /// Keeps only year, month and day and treats them as UTC midnight, dropping the time of day
        /// and the input's Kind; e.g. the day after the Unix epoch at 18:45 local becomes
        /// 86,400,000.
        /// </summary>
        private long GetCalendarDateFormat(DateTime date)
        {
            DateTime utcDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc);

            return new DateTimeOffset(utcDate).ToUnixTimeMilliseconds();
        }
    }
}
