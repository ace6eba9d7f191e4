// Stands in for Android.Content.Context and ContextWrapper: the app's package, resources, system services and StartActivity.
using Android.Content.PM;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";
        static readonly App.NotificationManager notificationManager = new App.NotificationManager();
        static readonly Views.InputMethods.InputMethodManager inputMethodManager = new Views.InputMethods.InputMethodManager();

        public virtual string PackageName => PackageManager.Manifest.PackageName;
        public virtual Res.Resources Resources => Res.Resources.System;
        public virtual PackageManager PackageManager => PackageManager.Device;
        public virtual Context ApplicationContext => App.Application.Context;

        /// <summary>
        /// Only these two service names are known here; any other, even one Android provides, gives
        /// null.
        /// </summary>
        public virtual object GetSystemService(string name) => name switch
        {
            NotificationService => notificationManager,
            InputMethodService => inputMethodManager,
            _ => null
        };

        public virtual Permission CheckSelfPermission(string permission) => Host.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

        // An explicit component must be installed; what the device starts is printed.
        public virtual void StartActivity(Intent intent)
        {
            var package = intent.Component?.PackageName;
            // Only an explicit component in another, uninstalled package throws here; Android also
            // throws when no activity matches an implicit intent.
            if (package != null && package != PackageName && !Host.InstalledPackages.Contains(package))
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Host.Print("[start " + intent + "]");
        }
    }

    public class ContextWrapper : Context { }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
        public override string ToString() => PackageName + "/" + ClassName;
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class DialogClickEventArgs : System.EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}
