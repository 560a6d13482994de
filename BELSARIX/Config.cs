/*
 * Compile-time settings: a build environment name and the voter portal's base address, with each
 * page link built by concatenating a path onto that address.
 */
namespace BELSARIX
{
    /// <summary>
    /// Build settings. The portal address points at this machine; the links sit under it.
    /// </summary>
    public static class Config
    {
        public const string PRODUCTION = "Production";
        /// <summary>
        /// Environment holds a different value from PRODUCTION, so any comparison of the two is
        /// false in this build.
        /// </summary>
        public const string Environment = "Development";

        public const string VoterPortalServiceUrl = "http://127.0.0.1:56637/";
        /// <summary>
        /// Each link is joined to VoterPortalServiceUrl at compile time, so changing that address
        /// moves all six links together.
        /// </summary>
        public const string ResultsUrl = VoterPortalServiceUrl + "Results";
        public const string OnlineVoterRegistrationUrl = VoterPortalServiceUrl + "Registration";
        public const string RequestBallotUrl = VoterPortalServiceUrl + "RequestBallot";
        public const string CheckAbsenteeUrl = VoterPortalServiceUrl + "CheckAbsentee";
        public const string CheckProvisionalUrl = VoterPortalServiceUrl + "CheckProvisional";
        /// <summary>
        /// The string ends at the parishId key with no value, so it forms a complete query only
        /// once an id is appended.
        /// </summary>
        public const string AllOfficialsUrl = VoterPortalServiceUrl + "Officials?parishId=";
        public const string GoogleAnalyticsAPIKey = "";
    }
}
