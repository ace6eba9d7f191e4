/*
 * Requests the runtime notification permission that Android 13 and later require, using
 * Xamarin.Essentials. A permission class names the single Android permission involved. The service
 * checks its status first and prompts the user only when it is not yet granted. On older versions
 * the method returns true without any check, because that permission is not a runtime permission
 * there.
 */
using Xamarin.Essentials;
using Valdelor.Etailer.Interfaces;
using System.Threading.Tasks;
using Android.OS;

[assembly: Xamarin.Forms.Dependency(typeof(MelnoBex.Droid.Notification.PostNotificationPermissionService))]
namespace MelnoBex.Droid.Notification
{
    class PostNotificationsPermission : Xamarin.Essentials.Permissions.BasePlatformPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                var result = new System.Collections.Generic.List<(string androidPermission, bool isRuntime)>();
                // The true flag marks this as a runtime permission, so Essentials asks the user
                // for it rather than relying on the manifest alone.
                result.Add(("android.permission.POST_NOTIFICATIONS", true));
                return result.ToArray();
            }
        }
    }
    public class PostNotificationPermissionService : IPostNotificationPermissionService
    {

        public async Task<bool> CheckAndRequestPermissions()
        {
            // Andorid sürümü 13 veya üzeri (Android 13 için kontrol)
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu)
            {
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<PostNotificationsPermission>();
                if (status == PermissionStatus.Granted)
                {
                    return true;
                }

                // RequestAsync returns the status after the user chooses. Denied or any other
                // status gives false.
                var requestStatus = await Xamarin.Essentials.Permissions.RequestAsync<PostNotificationsPermission>();

                return requestStatus == PermissionStatus.Granted;
            }


            return true;
        }
    }
}
