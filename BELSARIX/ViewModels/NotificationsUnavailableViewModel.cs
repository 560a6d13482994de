/*
 * Has no members of its own; everything comes from BaseViewModel.
 */
namespace BELSARIX.ViewModels
{
    public class NotificationsUnavailableViewModel : BaseViewModel
    {
    }
}
