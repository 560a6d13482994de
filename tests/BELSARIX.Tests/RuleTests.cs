/*
 * Checks the rules and branches behind the jobs: update and maintenance gates, missing settings,
 * search outcomes, ballot and location variants, logout of a voter the portal no longer knows, and
 * failures in the calendar, notifications and push. Like the job tests, each test edits portal
 * data through SaveData, drives the phone and reads Printed and PortalOutput. Some tests reach
 * into the Unity container to replace a service with NoCalendar or NoToken. The last test connects
 * a VoterDataService through Network, a relay to the portal that it can cut, to tell fresh data,
 * cached data and a network failure apart.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.Host;
using BELSARIX.Models;
using BELSARIX.Services;
using Unity;
using Unity.Resolution;
using Xunit;

namespace BELSARIX.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on.
    /// </summary>
    public class RuleTests : AppTest
    {
        [Fact]
        public void Start_ForcedUpdateKeepsTheUserOnTheMaintenancePage()
        {
            // A minimum version above the app's 1.0 keeps the app on the maintenance page with the
            // update notice.
            Settings["MinimumAppVersion"] = "2.0";
            SaveData();

            var screen = Start();

            Assert.Contains("Update Available", screen);
            Assert.Contains("This version of the app is no longer supported", screen);
        }

        [Fact]
        public void Start_UpdateAlertOnlyWithoutASiteMessage()
        {
            Settings["LatestAppVersion"] = "1.1";
            SaveData();
            Start();
            // A newer latest version gives an update alert when there is no site message.
            Assert.Contains("Alert: App Version | There is a newer version of the app available for download. [OK]", Printed);

            Settings["SiteMessage"] = "Polls close at 8 pm.";
            SaveData();
            // The constructor clears Printed only once for each test, so it is cleared here before
            // the second start.
            AndroidDevice.Printed.Clear();
            Start();
            // Assert.Equal on the whole of Printed proves that the site message replaces the
            // update alert rather than coming after it.
            Assert.Equal("Alert:  | Polls close at 8 pm. [OK]", Printed);
        }

        [Fact]
        public void Settings_AMissingOneIsReportedAndNothingOpens()
        {
            ((JsonObject)Settings).Remove("EarlyVotingNotes");
            SaveData();
            Start();

            // A missing setting makes startup fail inside a LINQ lookup; that exception is posted
            // to the portal.
            Assert.Contains("LogError: System.InvalidOperationException: Sequence contains no matching element", PortalOutput);
            // After that failure, Search does not open the search page.
            Assert.StartsWith("# Home", Do("tap Search"));
        }

        [Fact]
        public void VoterSearch_TooManyNoneAndAnInvalidZip()
        {
            Start();
            Search("Marie", "Thibodeaux", "70808");
            // Name and zip match more than one voter here, which gives the too-many alert.
            Assert.Contains("Alert: Voter Search | Too many results; please refine your search [OK]", Printed);

            // Only the first name is changed; the other fields keep their values, so no voter
            // matches and the app stays on the search page.
            var screen = Do("type First Name Maria", "tap Continue");
            Assert.Contains("Alert: Voter Search | No voter found [OK]", Printed);
            Assert.StartsWith("# Voter Search", screen);

            screen = Do("type Zip Code 7080", "tap Continue");
            // A four-digit zip is refused at the field itself.
            Assert.Contains("[Zip Code: 7080]  ! Invalid zip code.", screen);
        }

        [Fact]
        public void VoterSearch_OneVoterGoesToTheTileChosen()
        {
            Start();
            Do("tap Voting Location");
            // When one voter is found, the Voting Location tile leads straight to that page rather
            // than the portal page.
            Assert.StartsWith("# Voting Location", Do("type First Name Odile", "type Last Name Hebert", "type Zip Code 71105", "tap Continue"));
        }

        [Fact]
        public void Ballot_ExplainsWhyThereIsNone()
        {
            Start();
            Search("Etienne", "Broussard", "70503");
            // This voter's election has no sample ballot yet.
            Assert.Contains("Your sample ballot is not ready yet.", Do("tap Sample Ballot"));

            Do("menu", "tap Logout");
            // This voter has no upcoming election at all, so the ballot page shows Not Available
            // for the date.
            Search("Odile", "Hebert", "71105");
            var screen = Do("tap Sample Ballot");
            Assert.Contains("Election Date: Not Available", screen);
            Assert.Contains("There is no upcoming election in your parish.", screen);
        }

        [Fact]
        public void Ballot_TappingAChoiceAgainClearsIt()
        {
            SignIn();
            var screen = Do("tap Sample Ballot", "tap Gaston Melancon", "tap Gaston Melancon");
            // A second tap on the same choice leaves nothing marked in that race.
            Assert.Contains("( ) Gaston Melancon", screen);
        }

        [Fact]
        public void Voter_MustVoteInPersonWithOneEarlyVotingPlace()
        {
            Start();
            Search("Rosalie", "Guidry", "70433");

            var screen = Do("tap You must vote in person");
            Assert.StartsWith("# Must Vote In Person", screen);
            // Contact Registrar leads from the notice to the registrar page.
            Assert.StartsWith("# Registrar of Voters", Do("tap Contact Registrar"));

            screen = Do("menu", "tap Voting Location", "tap Early Voting");
            // With one early voting place, the list is skipped and its own page opens directly.
            Assert.StartsWith("# Early Voting Location\n", screen);
            Assert.Contains("[What To Bring]", screen);
        }

        [Fact]
        public void Voter_WithoutAnElectionDayLocationIsTold()
        {
            Start();
            Search("Lucien", "Arceneaux", "70117");
            Do("tap Polling Locations", "tap Election Day");
            // Without an election day location, the user gets an alert in place of the page.
            Assert.Contains("Alert: Voting Location | Your election day location is not currently available. [OK]", Printed);
        }

        [Fact]
        public void Voter_NoLongerFoundIsLoggedOut()
        {
            SignIn();
            // The test relies on the voter at index 1 being the signed-in voter; the restart then
            // finds that voter gone and logs out.
            Data["Voters"].AsArray().RemoveAt(1);
            SaveData();

            var screen = Start();

            Assert.Contains("[Search]", screen);
            Assert.DoesNotContain("[Jump In]", screen);
        }

        [Fact]
        public void NotLive_SendsToMaintenanceWithoutReportingAnError()
        {
            SignIn();
            Settings["IsLive"] = false;
            SaveData();

            // A portal that is not live sends the user to maintenance without posting an error.
            Assert.Contains("Down for maintenance.", Do("tap Notifications"));
            Assert.DoesNotContain("LogError", PortalOutput);
            // The notifications page is not opened over the maintenance page.
            Assert.Single(Container.Resolve<ITraceService>().DebugMessages, m => m.Contains("GetSubscriptionInfo"));
        }

        [Fact]
        public void ElectionCalendar_TogglesDatesAndReportsAMissingCalendar()
        {
            SignIn();
            // The app resolves the calendar service from this container, so this instance answers
            // the next add with NoDefaultCalendar.
            Container.RegisterInstance<ICalendarService>(new NoCalendar());
            Do("menu", "tap Election Calendar", "tap Add Election Day");
            Assert.Contains("Alert: Calendar Event Failed | Default calendar not found.", Printed);

            var screen = Do("tap Mail Ballot");
            Assert.Contains("Mail ballot request deadline", screen);
            // The Mail Ballot heading toggles: one tap shows its dates and the next hides them.
            Assert.DoesNotContain("Mail ballot request deadline", Do("tap Mail Ballot"));
        }

        [Fact]
        public void Notifications_NeedBothZipAndBirthDate()
        {
            Start();
            Search("Odile", "Hebert", "71105");
            // A search by zip only is not enough for notifications.
            Assert.StartsWith("# Notifications\nNotifications are available only after a search with both", Do("tap Notifications"));
        }

        [Fact]
        public void Notifications_ShowThePortalsReasons()
        {
            Start();
            Search("Darnell", "Fontenot", "70806", "February", "1958");
            Do("tap Notifications", "type Email Address pat@", "tap Subscribe Email", "type Phone Number 125-555-0100");
            Assert.Contains("[Email Address: pat@]  ! Invalid email address.", Phone.Screen());
            // Both fields are checked on the page; 125-555-0100 is refused there, while
            // 225-555-0100 is accepted elsewhere.
            Assert.Contains("[Phone Number: 125-555-0100]  ! Invalid phone number.", Phone.Screen());

            // Unsubscribing an email that is not subscribed, subscribing twice and a phone number
            // that the portal refuses each give the portal's own reason.
            Do("type Email Address pat@example.org", "tap Unsubscribe Email", "tap Subscribe Email", "tap Subscribe Email",
                "type Phone Number 225-555-0199", "tap Subscribe SMS");
            Assert.Contains("Alert: Notifications | This email is not subscribed. [OK]", Printed);
            Assert.Contains("Alert: Notifications | You are already subscribed at this email address. [OK]", Printed);
            Assert.Contains("Alert: Notifications | We are unable to subscribe this phone number", Printed);

            // With this voter removed from the portal, the next subscribe logs the user out to the
            // home page.
            Data["Voters"].AsArray().RemoveAt(4);
            SaveData();
            var screen = Do("type Phone Number 225-555-0100", "tap Subscribe SMS");
            Assert.StartsWith("# Home", screen);
            Assert.Contains("[Search]", screen);
        }

        [Fact]
        public void Push_WithoutATokenOrThePortalTellsTheUser()
        {
            SignIn();
            Do("tap Notifications");
            var service = (VoterDataService)Container.Resolve<IVoterDataService>();
            // This works only if the container returns the same VoterDataService that the page
            // uses.
            service.FirebaseInitializer = new NoToken();
            Do("tap Subscribe Push");
            Assert.Contains("Alert: Notifications | Push notifications are not available on this device yet.", Printed);
            // A device without a token is told so, and no error is posted.
            Assert.DoesNotContain("LogError", PortalOutput);

            service.FirebaseInitializer = Container.Resolve<IFirebaseInitializer>();
            // The signed-in voter is removed so that the portal refuses the push subscription.
            Data["Voters"].AsArray().RemoveAt(1);
            SaveData();
            Do("tap Subscribe Push");
            Assert.Contains("Alert: Notifications | Unable to subscribe to push notifications.", Printed);
            Assert.Contains("LogError: BELSARIX.Infrastructure.PushException: Unable to subscribe", PortalOutput);
            // After the refusal the page still offers Subscribe Push.
            Assert.Contains("[Subscribe Push]", Phone.Screen());
        }

        [Fact]
        public void Resume_WithinTheTimeoutStaysOnThePage()
        {
            SignIn();
            // Within the default timeout, resuming keeps the page that was open.
            Assert.StartsWith("# Districts", Do("tap Districts", "sleep", "resume"));
        }

        [Fact]
        public void Android_ANewTokenThatDisagreesWithTheStoredOneIsReported()
        {
            SignIn();
            Do("tap Notifications", "tap Subscribe Push");
            // The device's stored token file is deleted after subscribing, so on restart the token
            // handed to OnNewToken differs from the one the app stored, and that is reported.
            File.Delete(Path.Combine(AndroidDevice.Folder, "firebase-token"));

            Start();

            Assert.Contains("LogError: System.Exception: OnNewToken disagrees with stored one.", PortalOutput);
        }

        [Fact]
        public async Task VoterDataService_UsesFreshDataAndStaleOnlyWhenThePortalCannotBeReached()
        {
            Start();
            // Each call sets the cache window, reloads settings so the service sees it, builds a
            // new service pointed at a fresh relay, and loads voter 1002.
            async Task<(VoterDataService, Network)> Connect(double minHours, double maxHours)
            {
                Settings["MinCacheTimeInHours"] = minHours;
                Settings["MaxCacheTimeInHours"] = maxHours;
                SaveData();
                await Container.Resolve<ISettingsService>().RetrieveSettingsAsync();
                var network = new Network();
                var service = Container.Resolve<VoterDataService>(new ParameterOverride("apiUrl", network.Url), new ParameterOverride("platform", Platform.Android));
                await service.LoadVoter(1002, null);
                return (service, network);
            }

            var (service, network) = await Connect(1, 24);
            var offices = await service.GetOfficesAndOfficials();
            // With a minimum of one hour, the second call returns the same cached object without
            // asking again.
            Assert.Same(offices, await service.GetOfficesAndOfficials());
            network.Dispose();

            (service, network) = await Connect(0, 24);
            var ballot = await service.GetBallot();
            // With a minimum of zero every call fetches anew; the first argument is read before
            // ballot is reassigned, so the two fetches are compared.
            Assert.NotSame(ballot, ballot = await service.GetBallot());
            network.Dispose();
            // With the relay cut and the copy still inside the 24-hour maximum, the last fetched
            // ballot is returned.
            Assert.Same(ballot, await service.GetBallot());

            (service, network) = await Connect(0, 0);
            await service.GetBallot();
            network.Dispose();
            // With a maximum of zero, no stale copy may be used, so the cut relay surfaces as
            // NetworkException.
            await Assert.ThrowsAsync<NetworkException>(service.GetBallot);
        }

        class NoCalendar : ICalendarService
        {
            /// <summary>
            /// Every add reports that no default calendar exists.
            /// </summary>
            public AddEventStatus AddEvent(DateTime date, string title) => AddEventStatus.NoDefaultCalendar;
        }

        class NoToken : IFirebaseInitializer
        {
            public void Initialize(IStorageService storageService, ITraceService traceService, IAnalyticsService analyticsService) { }
            /// <summary>
            /// A null token stands for a device that has none yet.
            /// </summary>
            public Task<string> GetToken() => Task.FromResult<string>(null);
        }

        /// <summary>
        /// A way to the portal the test can cut: it passes each request on to the portal until it is disposed.
        /// </summary>
        sealed class Network : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();
            /// <summary>
            /// Volatile so that the relay loop sees the cut flag set by Dispose.
            /// </summary>
            volatile bool _cut;

            public Network()
            {
                // Port 0 makes the system choose a free port; the listener is stopped at once so
                // that HttpListener can take that port.
                var port = new TcpListener(IPAddress.Loopback, 0);
                port.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
                port.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                PassOn();
            }

            public string Url { get; }

            /// <summary>
            /// Runs unawaited from the constructor and relays each request's path and query to the
            /// portal, one at a time; exceptions are swallowed only once the relay is cut.
            /// </summary>
            async void PassOn()
            {
                using var http = new HttpClient();
                try
                {
                    while (true)
                    {
                        var context = await _listener.GetContextAsync();
                        var answer = await http.GetByteArrayAsync(Config.VoterPortalServiceUrl + context.Request.Url.PathAndQuery.TrimStart('/'));
                        // Sends the portal's bytes as the response body and closes it.
                        context.Response.Close(answer, false);
                    }
                }
                catch (Exception) when (_cut)
                {
                }
            }

            // Marked first: the listener reports itself listening until Close has ended the open connections.
            public void Dispose()
            {
                _cut = true;
                _listener.Close();
            }
        }
    }
}
