/*
 * Supplies the Android side of the app-handler service, which Xamarin.Forms' DependencyService
 * resolves through the assembly attribute. It checks whether a package is installed, closes the
 * app's activities, and starts other apps, either with a view intent built from a URI or with an
 * explicit component intent that carries string extras. Both launch methods run synchronously and
 * wrap the outcome in an already completed task. They report false only when Android finds no
 * activity to handle the intent.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Valdelor.Etailer.CustomControl;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using MelnoBex.Droid.Helper;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidAppHandler))]
namespace MelnoBex.Droid.Helper
{
    class AndroidAppHandler : Activity, IAppHandler
    {
        public bool IsAppInstalled(string packageName)
        {
            PackageManager pm = Android.App.Application.Context.PackageManager;
            bool app_installed = false;
            try
            {
                // The returned info is not used. GetPackageInfo throws NameNotFoundException for
                // an unknown package, so reaching the next line proves the package exists.
                pm.GetPackageInfo(packageName, PackageInfoFlags.Activities);
                app_installed = true;
            }
            catch (PackageManager.NameNotFoundException)
            {
                app_installed = false;
            }
            return app_installed;
        }
        public void CloseApplication()
        {
            Activity activity = (Activity)Xamarin.Forms.Forms.Context;
            // FinishAffinity closes this activity and every activity below it in the current task
            // that shares its affinity.
            activity.FinishAffinity();
        }

        public Task<bool> LaunchApp(string uri)
        {
            var result = false;

            try
            {
                // If no installed activity handles the parsed URI, StartActivity throws
                // ActivityNotFoundException and the method returns false. Other exceptions are not
                // caught and reach the caller.
                Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString()));

                Xamarin.Forms.Forms.Context.StartActivity(i);
                result = true;
            }
            catch (ActivityNotFoundException ex)
            {
                 _ = ex.Message;
                result = false;
            }

            return Task.FromResult(result);
        }

        public Task<bool> LaunchApp(GarantiPayModel model)
        {
            var result = false;

            try
            {
                Intent i = new Intent(Intent.ActionMain);
                // The explicit component names a package and class taken from the model, so the
                // intent goes to that one activity rather than to any matching app.
                i.SetComponent(new ComponentName(model.AndroidPackageName, model.AndroidClassName));
                var bundle = new Android.OS.Bundle();
                bundle.PutString("garantiPayId", model.GPID);
                bundle.PutString("merchantId", model.MerchantId); // Optional
                bundle.PutString("terminalId", model.TerminalId); // Optional
                i.PutExtras(bundle);

                i.AddCategory("android.intent.category.LAUNCHER");
                // NewTask is needed because the start is made from the application context, not
                // from an activity. ClearTop removes any activities that sit above an existing
                // instance of the target.
                i.SetFlags(
                   Android.Content.ActivityFlags.NewTask
                    | Android.Content.ActivityFlags.ClearTop);


                Android.App.Application.Context.StartActivity(i);
                result = true;
            }
            catch (ActivityNotFoundException)
            {
                result = false;
            }

            return Task.FromResult(result);
        }


    }
}
