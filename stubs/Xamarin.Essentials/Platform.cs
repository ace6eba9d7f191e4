// Stands in for Xamarin.Essentials' Android Platform and Permissions: the activity Essentials works through, and permissions the device grants.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static readonly Dictionary<int, TaskCompletionSource<PermissionStatus>> pending = new Dictionary<int, TaskCompletionSource<PermissionStatus>>();
        static int nextRequestCode = 0x4000;

        public static Activity CurrentActivity { get; private set; }
        internal static Android.Content.Context AppContext => Application.Context;

        /// <summary>
        /// Only stores the activity. Xamarin.Essentials also registers lifecycle callbacks so that
        /// CurrentActivity follows the foreground activity; here it stays the one passed until Init
        /// runs again.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        // The activity forwards Android's answer here; it completes the request with that code.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            TaskCompletionSource<PermissionStatus> tcs;
            lock (pending) { if (!pending.Remove(requestCode, out tcs)) return; }
            tcs.TrySetResult(grantResults.Length > 0 && grantResults.All(g => g == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        internal static Task<PermissionStatus> RequestPermissions(string[] permissions)
        {
            var activity = CurrentActivity ?? throw new System.NullReferenceException("The current Activity can not be detected. Ensure that you have called Init in your Activity or Application class.");
            var tcs = new TaskCompletionSource<PermissionStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            int code;
            lock (pending) pending[code = nextRequestCode++] = tcs;
            activity.RequestPermissions(permissions, code);
            return tcs.Task;
        }
    }

    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }

    public static partial class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => new (string, bool)[0];
            string[] Runtime => RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission).ToArray();

            public override Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(Runtime.All(p => Platform.AppContext.CheckSelfPermission(p) == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);

            /// <summary>
            /// Unlike Xamarin.Essentials, this neither requires the main thread nor checks that
            /// each permission is declared in the manifest, so it never raises PermissionException.
            /// </summary>
            public override async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync() == PermissionStatus.Granted) return PermissionStatus.Granted;
                return await Platform.RequestPermissions(Runtime);
            }
        }
    }
}
