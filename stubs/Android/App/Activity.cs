// Stands in for Android.App.Activity, Application and Service: the lifecycle calls Android makes, driven by the host.
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidStandIn;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }
        public Views.Window Window { get; } = new Views.Window();
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void Finish() { IsFinishing = true; Host.Print("[finish]"); }
        public void FinishAffinity() => Finish();

        // The device asks the user, who grants; the answer reaches the activity on the UI thread as on Android.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            foreach (var p in permissions) Host.GrantedPermissions.Add(p);
            UiThread.Post(() => PerformRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformNewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
        public void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class Service : ContextWrapper { }
}
