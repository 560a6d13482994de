/*
 * Registers for notifications, returning a bool, with a settable trace service.
 */
namespace BELSARIX.Services
{
    public interface IMessagingService
    {
        ITraceService TraceService { get; set; }
        bool RegisterForNotifications();
    }
}
