/*
 * Drives the app end to end through the phone's text screen, one test per user job, each on a new
 * phone and a fresh copy of the portal data that AppTest prepares. A test edits Data or Settings,
 * calls SaveData so the in-process portal reads the change, then calls Start or SignIn. It checks
 * the screen text that Do returns, the side-effect lines gathered in Printed and the portal's log
 * in PortalOutput. In the screen text a page begins with "# Title", buttons are in brackets and
 * fields read "[Label: value]", with any field error after "!". Tests run one at a time, because
 * they share the portal's data file and the static device state.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Host;
using BELSARIX.Droid;
using BELSARIX.Services;
using Unity;
using Xunit;

namespace BELSARIX.Tests
{
    /// <summary>
    /// One test a job of the app, driven from the phone's screen as a user would.
    /// </summary>
    public class JobTests : AppTest
    {
        [Fact]
        public void Start_ShowsTheMainPageAndTheSiteMessage()
        {
            // The portal reads its data file, so this edit reaches the app only after SaveData
            // writes Data back.
            Settings["SiteMessage"] = "Polls close at 8 pm.";
            SaveData();

            var screen = Start();

            Assert.StartsWith("# Home", screen);
            Assert.Contains("[Search]", screen);
            Assert.Contains("Version 1.0", screen);
            // An alert prints as "Alert: title | message [buttons]"; the title is empty here,
            // which leaves two spaces after the colon.
            Assert.Contains("Alert:  | Polls close at 8 pm. [OK]", Printed);
        }

        [Fact]
        public void MainPage_SearchesFirstWhenLoggedOutAndOpensLinks()
        {
            Start();

            // Logged out, the Voting Location tile leads to the voter search first, and Cancel
            // returns to the home page.
            Assert.StartsWith("# Voter Search", Do("tap Voting Location"));
            Assert.StartsWith("# Home", Do("tap Cancel"));
            Do("tap Election Results", "tap Change Registration", "tap Request Ballot");
            // Each link tile prints one Browser line, so this single joined string also checks
            // that the three opened in tap order.
            Assert.Contains("Browser: http://127.0.0.1:56637/Results\nBrowser: http://127.0.0.1:56637/Registration\nBrowser: http://127.0.0.1:56637/RequestBallot", Printed);
        }

        [Fact]
        public void MainPage_LoggedInGoesToThePageAndLogsOut()
        {
            SignIn();
            // SignIn stored the login; Start clears SettingsService.Instance and builds a new
            // phone, so the welcome text shows that the login outlived the restart.
            var screen = Start();
            Assert.Contains("Welcome, Marie", screen);
            Assert.Contains("[Jump In]", screen);

            Assert.StartsWith("# Election Calendar", Do("tap Election Calendar"));
            Assert.StartsWith("# Home", Do("back"));
            Assert.StartsWith("# My Voter Portal", Do("tap Jump In"));
            Do("back");
            // After Logout the home page offers Search again in place of Jump In.
            screen = Do("tap Logout");
            Assert.Contains("[Search]", screen);
            Assert.DoesNotContain("[Jump In]", screen);
        }

        [Fact]
        public void VoterSearch_ShowsWhatIsMissingThenLoadsTheOneVoterFound()
        {
            Start();
            // Continue on an empty form marks every required field; the zip field carries the
            // zip-or-birthdate message because either one is enough.
            var screen = Do("tap Search", "tap Continue");
            Assert.Contains("[First Name: ___]  ! First name is required.", screen);
            Assert.Contains("[Last Name: ___]  ! Last name is required.", screen);
            Assert.Contains("[Zip Code: ___]  ! Zip or Birthdate is required.", screen);

            // Only a zip is given here, so the search goes straight to the found voter's portal
            // page, and the alert checked below notes that zip and birthdate were not both given.
            screen = Do("type First Name Odile", "type Last Name Hebert", "type Zip Code 71105", "tap Continue");

            Assert.StartsWith("# My Voter Portal", screen);
            Assert.Contains("Odile Hebert", screen);
            Assert.Contains("Alert: Voter Search | You have not provided both zip code and birthdate", Printed);
        }

        [Fact]
        public void VoterChoice_PicksOneOfSeveralAndGoesToTheDestination()
        {
            Start();
            // Logged out, the Sample Ballot tile opens the search and remembers the ballot as
            // where to go next; this search gives a birth date and no zip.
            Do("tap Sample Ballot");
            var screen = Do("type First Name Marie", "type Last Name Thibodeaux", "pick Birth Month April", "pick Birth Year 1985", "tap Continue");
            Assert.StartsWith("# Choose Voter", screen);
            Assert.Contains("1420 Live Oak Ln, Baton Rouge", screen);

            // Choosing one voter by city leads to the tile first tapped, the sample ballot, rather
            // than the portal page.
            screen = Do("tap New Orleans");

            Assert.StartsWith("# Sample Ballot", screen);
            Assert.Contains("Honore Batiste (DEM)", screen);
        }

        [Fact]
        public void VoterLanding_ShowsTheVoterAndTheInactiveMessage()
        {
            Start();
            // Both zip and birth date are given, which is what later jobs such as notifications
            // need.
            var screen = Search("Darnell", "Fontenot", "70806", "February", "1958");
            Assert.Contains("Status: Inactive", screen);
            Assert.Contains("Parish: East Baton Rouge", screen);
            Assert.Contains("Ward/Precinct: 03-15", screen);
            Assert.Contains("Your next election: Sat, Mar 20, 2038", screen);
            Assert.Contains("Cypress Bend Community Center 4100 Cypress Bend Rd Baton Rouge, LA 70806", screen);

            // The inactive notice is a tappable line that opens a page explaining it.
            screen = Do("tap Your registration is inactive");
            Assert.StartsWith("# Voter Inactive", screen);
            Assert.Contains("since the election of 11/08/2022", screen);

            // Back returns to the landing page, where Directions opens a map in the browser
            // without leaving the page.
            Do("back", "tap Directions");
            Assert.Contains("Browser: https://maps.google.com/", Printed);
            screen = Do("tap My Information");
            Assert.StartsWith("# My Information", screen);
            Assert.Contains("Party: Democrat", screen);
            Assert.Contains("Registration Number: 1001377", screen);
        }

        [Fact]
        public void Ballot_KeepsSelectionsWithinEachRaceAcrossARestart()
        {
            SignIn();
            // Only one choice is kept per race: Lirette, tapped after Comeaux, takes the mark from
            // Comeaux.
            var screen = Do("tap Sample Ballot", "tap Aurelie Comeaux", "tap Bastien Lirette", "tap Gaston Melancon", "tap Yvette Romero", "tap Prosper Vidrine");
            Assert.Contains("( ) Aurelie Comeaux (DEM)\n(x) Bastien Lirette (REP)", screen);
            Assert.Contains("(x) Yvette Romero\n( ) Prosper Vidrine", screen);

            // Start restarts the app as a new process, so any choice still marked afterwards must
            // have been kept outside the page.
            Start();
            screen = Do("tap Jump In", "tap Sample Ballot");

            Assert.Contains("(x) Bastien Lirette (REP)", screen);
            Assert.Contains("(x) Gaston Melancon", screen);
            Assert.Contains("( ) Prosper Vidrine", screen);
            Assert.Contains("property tax", Do("tap Read More"));
        }

        [Fact]
        public void PollingLocations_ShowElectionDayAndEarlyVotingPlaces()
        {
            SignIn();
            // The election day page shows a map image that the portal's LocationImage request
            // serves.
            var screen = Do("tap Polling Locations", "tap Election Day");
            Assert.StartsWith("# Election Day Location", screen);
            Assert.Contains("Image: http://127.0.0.1:56637/LocationImage?mapParameters=", screen);
            Assert.StartsWith("# What To Bring With You", Do("tap What To Bring"));
            // Directions leaves the location page in place, so a single back afterwards returns to
            // the choice of location type.
            Do("back", "tap Directions");
            Assert.Contains("Browser: https://maps.google.com/?q=", Printed);

            screen = Do("back", "tap Early Voting");

            Assert.StartsWith("# Early Voting Locations", screen);
            Assert.Contains("May be open limited dates.  Select the location for details.", screen);
            Assert.Contains("Early voting: Sat, Mar 6 - Sat, Mar 13, 2038", screen);
            // With several early voting places a list is shown first, and tapping a place opens
            // its page, titled in the singular with the place name on the next line.
            Assert.StartsWith("# Early Voting Location\nBluebonnet Branch Library", Do("tap Bluebonnet Branch Library"));
        }

        [Fact]
        public void ElectionCalendar_AddsAnEventOnce()
        {
            SignIn();
            // Tapping the Early Voting heading on the calendar page shows its dates, each with its
            // own Add to calendar button.
            var screen = Do("menu", "tap Election Calendar", "tap Early Voting");
            Assert.Contains("Sat, Mar 6, 2038\nEarly voting\n[Add to calendar]", screen);

            // The same event is added twice on purpose: the second tap must find it already there,
            // so only one "event added" line is printed.
            Do("tap Add to calendar", "tap Add to calendar");

            Assert.Contains("Calendar: event added \"Early voting - 03/20 Election\" on 2038-03-06\nAlert: Calendar Event Added | Calendar event has been added [OK]\n"
                + "Alert: Calendar Event | Event already exists in your calendar [OK]", Printed);
            // Go to ballot leads from the calendar to the sample ballot.
            Assert.StartsWith("# Sample Ballot", Do("tap Go to ballot"));
        }

        [Fact]
        public void Districts_ListTheVotersDistricts()
        {
            SignIn();
            var screen = Do("tap Districts");
            // Each district is shown as its name on one line and its number on the next.
            Assert.Contains("Congressional District\n6\n", screen);
            Assert.Contains("Metro Council District\n8", screen);
        }

        [Fact]
        public void Officials_CallMailAndShowAll()
        {
            SignIn();
            var screen = Do("tap Elected Officials");
            Assert.Contains("Governor", screen);
            Assert.Contains("Metro Council at Large", screen);

            // An official's phone number and email hand off to the dialer and the mail app, and
            // Show All opens the portal's officials page for the voter's parish.
            Do("tap 225-555-0101", "tap governor@example.org", "tap Show All Officials");

            Assert.Contains("Dialer: tel:225-555-0101\nMail: mailto:governor@example.org\nBrowser: http://127.0.0.1:56637/Officials?parishId=17", Printed);
        }

        [Fact]
        public void Registrars_ShowTheVotersOwnAllAndAnOfficeMap()
        {
            SignIn();
            // At first the registrar page lists only the registrar for the voter's own parish.
            var screen = Do("tap Registrar of Voters");
            Assert.Contains("East Baton Rouge", screen);
            Assert.DoesNotContain("Caddo", screen);

            // Show All lists every parish's registrar and removes its own button.
            screen = Do("tap Show All Registrars");
            Assert.Contains("Caddo", screen);
            Assert.DoesNotContain("[Show All Registrars]", screen);

            screen = Do("tap Map");
            Assert.Contains("Caddo Registrar of Voters", screen);
            Assert.Contains("Shreveport, LA 71101", screen);
            Do("tap 318-555-0140", "tap Directions");
            // The directions link has an empty start address and takes the office address as its
            // destination, with the spaces replaced by plus signs.
            Assert.Contains("Dialer: tel:318-555-0140\nBrowser: https://maps.google.com/maps?f=d&source=s_d&saddr=&daddr=505+Texas+Ave%2C+Shreveport,LA", Printed);
        }

        [Fact]
        public void Notifications_SubscribeAndUnsubscribeEmailTextAndPush()
        {
            SignIn();
            // Email, SMS and push are each subscribed in one pass; the email alert is checked only
            // by its opening words.
            var screen = Do("menu", "tap Notifications", "type Email Address pat@example.org", "tap Subscribe Email",
                "type Phone Number 225-555-0100", "tap Subscribe SMS", "tap Subscribe Push");
            Assert.Contains("Alert: Notifications | A confirmation email will be sent", Printed);
            Assert.Contains("Alert: Notifications | You are now subscribed to SMS notifications. [OK]", Printed);
            Assert.Contains("Alert: Notifications | You are now subscribed to push notifications. [OK]", Printed);
            Assert.Contains("You have an email subscription.", screen);
            Assert.Contains("You have an SMS subscription.", screen);
            Assert.Contains("[Unsubscribe Push]", screen);

            // After the three unsubscribes the two subscription notices are gone and the push
            // button reads Subscribe again.
            screen = Do("tap Unsubscribe Email", "tap Unsubscribe SMS", "tap Unsubscribe Push");

            Assert.Contains("Alert: Notifications | This email will be unsubscribed. [OK]", Printed);
            Assert.Contains("Alert: Notifications | You have unsubscribed from SMS notifications. [OK]", Printed);
            Assert.DoesNotContain("You have an email subscription.", screen);
            Assert.DoesNotContain("You have an SMS subscription.", screen);
            Assert.Contains("[Subscribe Push]", screen);
        }

        [Fact]
        public void Maintenance_PollsAndReturnsToTheMainPageWhenLive()
        {
            // With IsLive false the app opens on the maintenance page and shows the site message
            // there.
            Settings["IsLive"] = false;
            Settings["SiteMessage"] = "Back at noon.";
            SaveData();
            var screen = Start();
            Assert.Contains("Down for maintenance.", screen);
            Assert.Contains("Back at noon.", screen);

            Settings["IsLive"] = true;
            SaveData();
            // While on the maintenance page the app keeps asking the portal for settings, so
            // running the device for 35 seconds lets it see IsLive true and return home.
            AndroidDevice.RunUntilIdle(TimeSpan.FromSeconds(35));

            Assert.StartsWith("# Home", Phone.Screen());
        }

        [Fact]
        public void DebugLog_OpensFromTheEnvironmentBar()
        {
            Start();
            // Tapping the environment bar (frame) opens the debug log, which holds the startup
            // line with the version and build.
            var screen = Do("tap frame");
            Assert.StartsWith("# Debug Log", screen);
            Assert.Contains("Starting up - version 1.0 build 2022012-1", screen);
        }

        [Fact]
        public void SideMenu_OpensEachPageAndLogsOut()
        {
            SignIn();
            // The menu is opened again before each entry, and every entry must lead to a page
            // titled like the entry itself.
            foreach (var (entry, title) in new[] { ("Sample Ballot", "Sample Ballot"), ("Voting Location", "Voting Location"), ("Election Calendar", "Election Calendar"),
                ("My Information", "My Information"), ("Districts", "Districts"), ("Elected Officials", "Elected Officials"),
                ("Registrar of Voters", "Registrar of Voters"), ("Notifications", "Notifications"), ("Debug Log", "Debug Log") })
                Assert.StartsWith($"# {title}", Do("menu", $"tap {entry}"));
            // These menu entries only open the browser, so all five are tapped in one run and must
            // print their lines in order.
            Do("menu", "tap Request Ballot", "tap Check Absentee Ballot", "tap Check Provisional Ballot", "tap Full Website", "tap Privacy Policy");
            Assert.Contains("Browser: http://127.0.0.1:56637/RequestBallot\nBrowser: http://127.0.0.1:56637/CheckAbsentee\nBrowser: http://127.0.0.1:56637/CheckProvisional\n"
                + "Browser: http://127.0.0.1:56637/Home\nBrowser: http://127.0.0.1:56637/Privacy", Printed);

            var screen = Do("tap Logout");

            Assert.StartsWith("# Home", screen);
            Assert.Contains("[Search]", screen);
        }

        [Fact]
        public void Resume_AfterTheTimeoutGoesBackToTheMainPage()
        {
            // A timeout of zero minutes means any sleep counts as too long.
            Settings["AppTimeoutInMinutes"] = 0;
            SaveData();
            SignIn();

            // On resume after the timeout the app drops back to the home page.
            var screen = Do("sleep", "resume");

            Assert.StartsWith("# Home", screen);
        }

        [Fact]
        public void Errors_UnexpectedOnesArePostedToThePortal()
        {
            // A null Offices makes the portal fail the offices request with status 500, as the log
            // check below shows.
            Data["Offices"] = null;
            SaveData();
            SignIn();

            Do("tap Elected Officials");

            // The user sees only a generic error alert while the exception itself is posted to the
            // portal, which prints it as a LogError line.
            Assert.Contains("Alert: Error | An error occurred [OK]", Printed);
            Assert.Contains("LogError: System.Net.Http.HttpRequestException: Response status code does not indicate success: 500", PortalOutput);

            var error = new ApplicationException("Unrecognized error code in DoSubscribePhone.");
            error.Data.Add("Code", null);
            Container.Resolve<IAnalyticsService>().TrackError(error).Wait();
            // The posted text lists each Data entry as key=value, so a null value leaves nothing
            // after "Code=", and the app version is added after it.
            Assert.Contains("LogError: System.ApplicationException: Unrecognized error code in DoSubscribePhone. Code= AppVersion=1.0", PortalOutput);
        }

        [Fact]
        public void Android_ShowsPushMessagesOnItsChannel()
        {
            Start();
            // Start must already have created the notification channel whose id is
            // App.FCM_CHANNEL_ID.
            Assert.Contains(NotificationManager.FromContext(AndroidDevice.Activity).NotificationChannels, c => c.Id == App.FCM_CHANNEL_ID);

            Do("push Polls open at 7 am");

            Assert.Contains("Notification: Polls open at 7 am", Printed);

            // A message that starts the service before the app has handed it its services.
            foreach (var name in new[] { "TraceService", "AnalyticsService" })
                typeof(FirebaseMessagingServiceInitializer).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Both properties are now null, and the message must still become a notification.
            Do("push Polls close at 8 pm");
            Assert.Contains("Notification: Polls close at 8 pm", Printed);
        }
    }
}
