/*
 * Device storage for the login key, per-election ballot markings, and the push token and
 * subscription id.
 */
using System.Threading.Tasks;
using BELSARIX.Models;

namespace BELSARIX.Services
{
    public interface IStorageService
    {
        bool IsPersisted { get; }
        void Persist(LoginKey key);
        LoginKey GetPersistedInfo();
        Task RemoveVoterKeys();
        BallotMarkings GetBallotMarkings(int electionId);
        void SaveBallotMarkings(BallotMarkings markings);
        /// <summary>
        /// Written by VoterDataService only after the portal accepts a push subscription.
        /// </summary>
        string PushToken { get; set; }
        int? PushSubscriptionId { get; set; }
    }
}
