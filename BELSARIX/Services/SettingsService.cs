/*
 * Holds app configuration from two sources: fixed URLs and keys copied from Config in the
 * constructor, and server-driven settings that RetrieveSettingsAsync fetches from the GetSettings
 * action. Until that call succeeds, the server-driven properties keep their defaults and
 * LastRetrieved stays null. A successful call overwrites all of them and stamps LastRetrieved.
 */
using BELSARIX.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BELSARIX.Services
{
    public class SettingsService : BaseHttpService, ISettingsService
    {
        public DateTime? LastRetrieved { get; private set; }
        /// <summary>
        /// Set by the constructor, so each new SettingsService replaces the previous one as
        /// Instance.
        /// </summary>
        public static SettingsService Instance { get; private set; }

        public SettingsService()
        {
            Version = AppInfo.VersionString;
            ApiUri = new Uri(Config.VoterPortalServiceUrl);
            ResultsUrl = Config.ResultsUrl;
            GoogleAnalyticsKey = Config.GoogleAnalyticsAPIKey;
            VoterRegistrationUrl = Config.OnlineVoterRegistrationUrl;
            RequestBallotUrl = Config.RequestBallotUrl;
            CheckAbsenteeUrl = Config.CheckAbsenteeUrl;
            CheckProvisionalUrl = Config.CheckProvisionalUrl;
            AllOfficialsUrl = Config.AllOfficialsUrl;

            Instance = this;
        }

        public async Task RetrieveSettingsAsync()
        {
            // The running app version is passed as the appVersion argument of the request.
            var url = new Uri(ApiUri, BuildActionUri("GetSettings", new Dictionary<string, string>() { {"appVersion", Version } }));
            NameValuePair[] settings = await SendRequestAsync<NameValuePair[]>(url);

            // Single throws if a setting name is missing or repeated, and the Parse calls throw on
            // malformed text. Either failure ends the method partway, leaving earlier properties
            // already updated and LastRetrieved unchanged.
            IsLive = bool.Parse(settings.Single(x=>x.Name == "IsLive").Value); 
            SiteMessage = settings.Single(x => x.Name == "SiteMessage").Value;
            EnvironmentColor = settings.Single(x => x.Name == "BackgroundColor").Value;
            MinimumAppVersion = settings.Single(x => x.Name == "MinimumAppVersion").Value;
            ForceUpdate = bool.Parse(settings.Single(x=> x.Name == "ForceUpdate").Value);
            LatestAppVersion = settings.Single(x => x.Name == "LatestAppVersion").Value;
            UpdateAvailable = bool.Parse(settings.Single(x=> x.Name == "UpdateAvailable").Value); 
            AppTimeoutInMinutes = int.Parse(settings.Single(x => x.Name == "AppTimeoutInMinutes").Value);
            EarlyVotingHours = settings.Single(x => x.Name == "EarlyVotingHours").Value;
            EarlyVotingNotes = settings.Single(x => x.Name == "EarlyVotingNotes").Value;
            FullWebsiteUrl = settings.Single(x => x.Name == "FullWebsiteUrl").Value;
            PrivacyPolicyUrl = settings.Single(x => x.Name == "PrivacyPolicyUrl").Value;
            SaturdayVotingHours = settings.Single(x => x.Name == "SaturdayVotingHours").Value;
            NonSaturdayVotingHours = settings.Single(x => x.Name == "NonSaturdayVotingHours").Value;
            BallotMessageNoElection = settings.Single(x => x.Name == "BallotUnavailableMessageNoElection").Value;
            BallotMessageNotReady = settings.Single(x => x.Name == "BallotUnavailableMessageNotReady").Value;
            // InvariantCulture makes "1.5" parse as 1.5 even on devices whose locale uses a comma
            // as the decimal separator.
            MinCacheHours = double.Parse(settings.Single(x => x.Name == "MinCacheTimeInHours").Value, CultureInfo.InvariantCulture);
            MaxCacheHours = double.Parse(settings.Single(x => x.Name == "MaxCacheTimeInHours").Value, CultureInfo.InvariantCulture);

            // Local time, taken only after every setting parsed.
            LastRetrieved = DateTime.Now;
        }

        public bool ForceUpdate { get; private set; }
        public string LatestAppVersion { get; private set; }
        public bool UpdateAvailable { get; private set; }
        public int AppTimeoutInMinutes { get; private set; }
        public string EarlyVotingHours { get; private set; }
        public string EarlyVotingNotes { get; private set; }
        public string FullWebsiteUrl { get; private set; }
        public string PrivacyPolicyUrl { get; private set; }
        public string SaturdayVotingHours { get; private set; }
        public string NonSaturdayVotingHours { get; private set; }
        public string MinimumAppVersion { get; private set; }
        public string SiteMessage { get; private set; }
        public bool IsLive { get; private set; }
        public string EnvironmentColor { get; private set; }
        /// <summary>
        /// These get-only values are fixed at construction and are never refreshed by
        /// RetrieveSettingsAsync.
        /// </summary>
        public string VoterRegistrationUrl { get; }
        public string RequestBallotUrl { get;  }
        public string CheckAbsenteeUrl { get;  }
        public string CheckProvisionalUrl { get;  }
        public string AllOfficialsUrl { get; }
        public string ResultsUrl { get; }
        public string GoogleAnalyticsKey { get; }
        public string BallotMessageNoElection { get; private set; }

        public string BallotMessageNotReady { get; private set; }

        public double MinCacheHours { get; private set; }
        public double MaxCacheHours { get; private set; }
        public string Version { get; }
        public Uri ApiUri { get;  }
    }
}
