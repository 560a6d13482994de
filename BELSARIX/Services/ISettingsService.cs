/*
 * Read-only view of portal settings loaded by RetrieveSettingsAsync, with LastRetrieved recording
 * the load: live state, update flags, links, messages and cache limits. VoterDataService reloads
 * the settings after a failed request and reads IsLive to choose between NotLiveException and the
 * original error. It also sizes each voter's data cache from MinCacheHours and MaxCacheHours.
 */
using System;
using System.Threading.Tasks;

namespace BELSARIX.Services
{
    public interface ISettingsService
    {
        DateTime? LastRetrieved { get; }
        Task RetrieveSettingsAsync();
        bool ForceUpdate { get; }
        bool UpdateAvailable { get; }
        int AppTimeoutInMinutes { get; }
        string EarlyVotingNotes { get; }
        string FullWebsiteUrl { get; }
        string PrivacyPolicyUrl { get; }
        string SiteMessage { get; }
        bool IsLive { get; }
        string EnvironmentColor { get; }
        string VoterRegistrationUrl { get; }
        string RequestBallotUrl { get; }
        string CheckAbsenteeUrl { get; }
        string CheckProvisionalUrl { get; }
        string AllOfficialsUrl { get; }
        string ResultsUrl { get; }
        string BallotMessageNoElection { get; }
        string BallotMessageNotReady { get; }
        double MinCacheHours { get; }
        double MaxCacheHours { get; }
        string Version { get; }
        Uri ApiUri { get; }
    }
}
