using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Graphics;
using Android.OS;
using Firebase.Analytics;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using ZXing.Net.Mobile.Android;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView.Droid;
using Android.Runtime;
using Xamarin.CommunityToolkit.Initializer;
using Android.Content;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Valdelor.NotificationSDK.Models.Response;

namespace MelnoBex.Droid
{
    [Activity(
        Label = "PelleRel",
        Icon = "@mipmap/ic_launcher",
        Theme = "@style/MainTheme",
        MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataHost = "orderapprove",
    DataScheme = "melnobex")]
    [IntentFilter(new[] { Intent.ActionView },
    Categories = new[] { Intent.ActionView, Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataSchemes = new[] { "http", "https" },
    DataHost = "melnobex.example",
    DataPathPrefix = "/",
    AutoVerify = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private FirebaseAnalytics firebaseAnalytics;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {

                // Static layout resources for the Forms tab bar and toolbar are assigned before
                // base.OnCreate, ahead of anything LoadApplication renders.
                Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
                Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

                base.OnCreate(savedInstanceState);

                // A launch intent may carry a payload in the "Notification" extra; it is captured
                // here, before LoadApplication, so App receives it when constructed.
                if (Intent.Extras != null)
                {
                    NotificationData = Intent.Extras.GetString("Notification");
                }

                // Finish, called inside for an unresolvable Play services error, only schedules
                // the activity's end, so the remaining setup below still runs.
                IsPlayServicesAvailable();

                // The channel has to exist before the messaging service posts to CHANNEL_ID on API
                // 26 and later.
                CreateNotificationChannel();

                Xamarin.Essentials.Platform.Init(this, savedInstanceState);

                // These platform initializers run before LoadApplication because the Forms app,
                // Material visuals and the barcode scanner rely on them.
                global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

                global::Xamarin.Forms.FormsMaterial.Init(this, savedInstanceState);

                global::ZXing.Net.Mobile.Forms.Android.Platform.Init();

                // Both global handlers route to LogUnhandledException, so a crash or an unobserved
                // task fault leaves a Fatal.log report.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

                TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

                ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer.Init();
                CarouselView.FormsPlugin.Droid.CarouselViewRenderer.Init();
                FFImageLoading.Forms.Platform.CachedImageRenderer.Init(enableFastRenderer: true);

                firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

                CrossCurrentActivity.Current.Init(this, savedInstanceState);

                // App is built for the Dornetec customer value with the launch payload, which is
                // empty or null when the intent carried none.
                LoadApplication(new Valdelor.Etailer.App(ValdelorMobileEtailerCustomerEnum.Dornetec, NotificationData));

                // Below Android 6.0 (API 23) the status bar is painted opaque black: Argb(255, 0,
                // 0, 0).
                if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                {
                    Window.SetStatusBarColor(Android.Graphics.Color.Argb(255, 0, 0, 0));
                }
            }
            catch (Exception ex)
            {
                // Any startup failure is only logged, so the activity can stay open without a
                // loaded app.
                Android.Util.Log.Debug(TAG, string.Format("Exception: {0}", ex.Message));
            }
        }
        // Runs when the already running activity receives a new intent; a "Notification" payload
        // goes straight to INotificationManager instead of recreating App.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            if (intent != null && intent.Extras != null)
            {
                string message = intent.Extras.GetString("Notification");

                if (!string.IsNullOrEmpty(message))
                {
                    try
                    {
                        // The extra is parsed as NotificationApiModel JSON and the raw string is
                        // passed on as the data argument; parse and manager errors are logged and
                        // ignored separately.
                        NotificationApiModel model = JsonConvert.DeserializeObject<NotificationApiModel>(message);

                        try
                        {
                            DependencyService.Get<INotificationManager>().ReceiveNotification(model.Title, model.Message, message);
                        }
                        catch (Exception ex)
                        {
                            Android.Util.Log.Debug(TAG, "Exception: " + ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        Android.Util.Log.Debug(TAG, "Exception: " + ex.Message);
                    }
                }
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Results, granted or denied and for any number of permissions, are forwarded to
            // each plugin that may be awaiting them.
            if (grantResults != null)
            {
                global::ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);

				Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

				PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
        // Returns true only when Google Play services report Success. A user-resolvable error just
        // returns false, while any other error also finishes the activity.
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    string msg = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                }
                else
                {
                    this.Finish();
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        private static readonly string TAG = "MainActivity";
        // Shared with the messaging service, which posts its local notifications to this channel.
        internal static readonly string CHANNEL_ID = "Valdelor.Etailer.Dornetec";
        private void CreateNotificationChannel()
        {
            // Create the NotificationChannel, but only on API 26+ because
            // the NotificationChannel class is new and not in the support library
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                // Creating the channel on each launch is harmless because Android treats an
                // existing ID as an update of its name and description, not a second channel.
                Android.App.NotificationChannel channel = new Android.App.NotificationChannel(CHANNEL_ID, "FCM Notifications", Android.App.NotificationImportance.Max)
                {
                    Description = "Firebase Cloud Messages appear in this channel"
                };

                Android.App.NotificationManager notificationManager =
                   (Android.App.NotificationManager)this.GetSystemService(Android.Content.Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }
        // Wraps the faulted task's exception so the report names the handler that caught it.
        private static void TaskSchedulerOnUnobservedTaskException(object sender,
     UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            LogUnhandledException(
               new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception));
        }

        // ExceptionObject is not always an Exception; the cast then yields null and the wrapper
        // carries no inner exception.
        private static void CurrentDomainOnUnhandledException(object sender,
                                                              UnhandledExceptionEventArgs
                                                                  unhandledExceptionEventArgs)
        {
            LogUnhandledException(
               new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception));
        }

        // Writes a report to Fatal.log in the MyDocuments folder and to the Android error log
        // under "Crash Report". WriteAllText replaces the file, so only the latest crash is kept,
        // and any failure while logging is swallowed so this handler never throws.
        internal static void LogUnhandledException(Exception exception)
        {
            try
            {
                string path = System.IO.Path.Combine(
                   global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.MyDocuments), "Fatal.log");
                string timestamp = DateTime.Now.ToString();
                string stacktrace = exception.ToString();
                string report = string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}", timestamp, stacktrace);
                global::System.IO.File.WriteAllText(path, report);
                global::Android.Util.Log.Error("Crash Report", report);
            }
            catch
            {
                // just suppress any error logging exceptions
            }
        }

        /// <summary>
        /// If there is an unhandled exception, the exception information is shown
        /// on the screen at restart.
        /// </summary>
        private void DisplayCrashReport()
        {
            string errorText = null;
            string errorFile;
            string errorFilePath = System.IO.Path.Combine(
                global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.MyDocuments), "Fatal.log");
            errorFile = errorFilePath;

            if (!System.IO.File.Exists(errorFile))
            {
                return;
            }
            errorText = System.IO.File.ReadAllText(errorFile);

            // The file is deleted only when Close is pressed, so if the dialog is dismissed
            // another way, the same report shows again on the next call.
            new Android.App.AlertDialog.Builder(this)
              .SetNegativeButton(LocalizationHelper.GetString("Close"), delegate (object sender, DialogClickEventArgs args)
              {
                  System.IO.File.Delete(errorFile);
              }).SetMessage(errorText).SetTitle(LocalizationHelper.GetString("LastCrashError")).Show();
        }

        // Stays empty when the launch intent has no extras; with extras but no "Notification" key,
        // GetString returns null.
        internal string NotificationData = string.Empty;
    }
}
