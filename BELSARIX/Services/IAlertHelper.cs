/*
 * Shows user alerts: a titled message, or one of three fixed ones.
 */
namespace BELSARIX.Services
{
    public interface IAlertHelper
    {
        void DisplayAlert(string title, string message);
        void NetworkError();
        void ApplicationError();
        void SearchMessage();
    }
}
