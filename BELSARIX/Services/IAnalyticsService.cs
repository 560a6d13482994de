/*
 * Reports an exception to error tracking as an awaitable task.
 */
using System;
using System.Threading.Tasks;

namespace BELSARIX.Services
{
    public interface IAnalyticsService
    {
        Task TrackError(Exception exception);
    }
}
