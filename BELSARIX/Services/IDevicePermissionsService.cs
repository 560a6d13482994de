/*
 * Asynchronously checks or requests a Xamarin.Essentials permission type T, giving a bool.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BELSARIX.Services
{
    public interface IDevicePermissionsService
    {
        Task<bool> CheckOrRequestPermission<T>() where T : Permissions.BasePlatformPermission, new();
    }
}
