/*
 * Sets up push messaging with three services; GetToken's empty result makes VoterDataService
 * refuse push.
 */
using System.Threading.Tasks;

namespace BELSARIX.Services
{
    public interface IFirebaseInitializer
    {
        void Initialize(IStorageService storageService, ITraceService traceService, IAnalyticsService analyticsService);
        Task<string> GetToken();
    }
}
