using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BELSARIX.Services
{
	class DevicePermissionsService : IDevicePermissionsService
	{
		public async Task<bool> CheckOrRequestPermission<T>() where T : Permissions.BasePlatformPermission, new()
		{
			var status = await Permissions.CheckStatusAsync<T>();
			if (status == PermissionStatus.Granted)
				return true;

			// iOS shows the system prompt only once; after a denial, requesting again would not
			// prompt.
			if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
			{
				// can't recheck -- need to prompt to send user to settings
				return false;
			}

			// ask for permission now
			status = await Permissions.RequestAsync<T>();
			// Any status but Granted after asking counts as refused.
			return status == PermissionStatus.Granted;
		}
	}
}
