/*
 * Contract of the voter portal client: load or restore one voter, fetch ballot, calendar,
 * registrar and office data, and manage email, phone and push subscriptions. In VoterDataService,
 * Voter stays null until LoadVoter completes and again after ClearVoter. The voter-specific calls
 * need a loaded voter.
 */
using System;
using System.Threading.Tasks;
using BELSARIX.Models;

namespace BELSARIX.Services
{
    public interface IVoterDataService
    {
        Voter Voter { get; }
        bool SearchedBoth { get; set; }
        DateTime? LastRetrieved { get; }
        Task LoadVoter(int voterRegistrationId, int? accessLogId);
        void Persist();
        Task LoadPersisted();
        Task ClearVoter();
        Task<Ballot> GetBallot();
        Task<CalendarElection[]> GetCalendar();
        Task<Registrar[]> GetAllRegistrars();
        Task<Offices> GetOfficesAndOfficials();
        Task<SubscriptionStatus> GetSubscriptionInfo(bool goToServer);
        Task<SubscriptionStatus> SubscribeEmail(string emailAddress);
        Task<SubscriptionStatus> UnsubscribeEmail(string emailAddress);
        Task<SubscriptionStatus> SubscribePhone(string phoneNumber);
        Task<SubscriptionStatus> UnsubscribePhone(string phoneNumber);
        Task SubscribePush();
        Task UnsubscribePush();
    }
}
