// Stand-in for Android's calendar provider: one visible primary calendar, events kept in a file of the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Database;
using Android.Host;

namespace Android.Content
{
    public class ContentResolver
    {
        static readonly List<Dictionary<string, string>> Calendars = new List<Dictionary<string, string>>
        {
            new Dictionary<string, string> { ["_id"] = "1", ["calendar_displayName"] = "Calendar", ["account_name"] = "owner", ["visible"] = "1", ["isPrimary"] = "1" }
        };

        static string EventsFile => AndroidDevice.File("calendar-events.json");

        static List<Dictionary<string, string>> Events => File.Exists(EventsFile)
            ? JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(EventsFile))
            : new List<Dictionary<string, string>>();

        /// <summary>
        /// Any URI other than the calendars one reads the events file.
        /// </summary>
        List<Dictionary<string, string>> Table(Net.Uri uri) => uri == Provider.CalendarContract.Calendars.ContentUri ? Calendars : Events;

        /// <summary>Selection: "column = value" terms joined by AND, where each value ? takes the next argument.</summary>
        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var args = new Queue<string>(selectionArgs ?? new string[0]);
            // Only "column = value" equality terms joined by AND are parsed and compared as exact
            // strings, and the sort order is ignored, unlike the SQL selection Android runs.
            var terms = selection.Split(" AND ").Select(t => t.Split('=', 2).Select(s => s.Trim()).ToArray())
                .Select(t => (Column: t[0], Value: t[1] == "?" ? args.Dequeue() : t[1])).ToList();
            var rows = Table(uri).Where(r => terms.All(t => r.TryGetValue(t.Column, out var v) && v == t.Value));
            return new Cursor(rows.Select(r => projection.Select(c => r.GetValueOrDefault(c)).ToArray()).ToList());
        }

        public Net.Uri Insert(Net.Uri uri, ContentValues values)
        {
            var events = Events;
            var row = new Dictionary<string, string>(values.Values) { ["_id"] = (events.Count + 1).ToString() };
            events.Add(row);
            File.WriteAllText(EventsFile, JsonSerializer.Serialize(events));
            var start = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(row["dtstart"]));
            // A row without a title throws here, though Android accepts events with no title.
            AndroidDevice.Print($"Calendar: event added \"{row["title"]}\" on {start:yyyy-MM-dd}");
            return new Net.Uri($"{uri}/{row["_id"]}");
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        string GetString(int columnIndex);
    }

    class Cursor : ICursor
    {
        readonly List<string[]> _rows;
        int _position = -1;

        public Cursor(List<string[]> rows) => _rows = rows;

        public int Count => _rows.Count;
        public bool MoveToFirst() => (_position = 0) < Count;
        public string GetString(int columnIndex) => _rows[_position][columnIndex];
        public void Dispose() { }
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        readonly string _uri;

        internal Uri(string uri) => _uri = uri;

        public override string ToString() => _uri;
    }
}

namespace Android.Provider
{
    public static class CalendarContract
    {
        public static class Calendars
        {
            public static Net.Uri ContentUri { get; } = new Net.Uri("content://com.android.calendar/calendars");
        }

        public static class Events
        {
            public static Net.Uri ContentUri { get; } = new Net.Uri("content://com.android.calendar/events");

            public static class InterfaceConsts
            {
                public const string CalendarId = "calendar_id";
                public const string Title = "title";
                public const string Availability = "availability";
                public const string AllDay = "allDay";
                public const string Dtstart = "dtstart";
                public const string Dtend = "dtend";
                public const string EventTimezone = "eventTimezone";
            }
        }
    }
}
