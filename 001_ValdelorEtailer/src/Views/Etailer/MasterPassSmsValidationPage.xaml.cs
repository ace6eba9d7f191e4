/*
 * Shows a modal page that counts down the validity of an SMS code in one-second ticks and passes
 * the entered PIN back through MessagingCenter. The constructor fills the labels and starts a
 * CountDownTimer. Its callback, OnCountDown, lowers time each tick. At zero it stops the timer,
 * disables PIN entry, shows the expired text and enables resend. Completing the PIN, pressing
 * resend or closing each stops the countdown, hides the keyboard and pops the modal page. The
 * first two also send an "OTPCodeTaken" message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPassSmsValidationPage : ContentPage
    {
        private SmsSettingsModel settingsModel;
        private string mode;
        /// <summary>
        /// Seconds left. It is reset from SmsValidityTime on each start and forced to 0 on stop.
        /// </summary>
        private int time;
        private CountDownTimer timer;

        public MasterPassSmsValidationPage(SmsSettingsModel settingsModel, string mode)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            this.settingsModel = settingsModel;
            this.mode = mode;
            txtMessage.Text = settingsModel.SmsValidityTime.ToString();
            time = settingsModel.SmsValidityTime;
            txtPhone.Text = Helpers.Utils.ApplyMask(settingsModel.Phone, "0(XXX) XXX XX XX");
            StartCountDown();
        }

        private void StartCountDown()
        {
            time = settingsModel.SmsValidityTime;
            PINView.IsEnabled = true;
            timer = new CountDownTimer(TimeSpan.FromMilliseconds(1000), OnCountDown);
            timer.Start();
        }
        
        private void StopCountDown()
        {
            time = 0;
            // PIN entry is disabled only when a timer exists to stop.
            if (timer != null)
            {
                timer.Stop();
                PINView.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs once per tick. With SmsValidityTime 3, the label shows 2, 1 and then 0. On the
        /// third tick the countdown stops, the expired text replaces the 0, and resend becomes
        /// available.
        /// </summary>
        private void OnCountDown()
        {
            time--;
            txtMessage.Text = time.ToString();
            if (time == 0)
            {
                StopCountDown();
                ShowTimeExpiredMessage();
                EnableResendButton();
            }
        }

        private void EnableResendButton()
        {
            ReSendButton.IsEnabled = true;
        }

        private void DisableResendButton()
        {
            ReSendButton.IsEnabled = false;
        }

        private void ShowTimeExpiredMessage()
        {
            txtMessage.Text = LocalizationHelper.GetString("VerificationTimeExpired");
        }

        private void HideTimeExpiredMessage()
        {
            txtMessage.Text = string.Empty;
        }

        private async Task SendSms()
        {
            var valueCode = string.Empty;
            if (mode.Equals("MasterPassOTP"))
            {
                valueCode = PINView.PINValue;
            }
            else
            {
                valueCode = PINView.PINValue;
            }
            
            // Listeners receive the entered code as the payload. Resend uses the same message name
            // with the payload "ReSend", so the two cases differ only by value.
            MessagingCenter.Send(this, "OTPCodeTaken", valueCode);
            StopCountDown();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            await Shell.Current.Navigation.PopModalAsync();
        }

        private async void ReSendSms(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "OTPCodeTaken","ReSend");
            StopCountDown();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            await Shell.Current.Navigation.PopModalAsync();
        }

        private async void PINView_PINEntryCompleted(object sender, XFPINView.Helpers.PINCompletedEventArgs e)
        {
            await SendSms();
        }

        private async void btnClose_Clicked(object sender, EventArgs eventArgs)
        {
            StopCountDown();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            await Shell.Current.Navigation.PopModalAsync();
        }

        public class CountDownTimer
        {
            private readonly TimeSpan timespan;
            private readonly Action callback;
            private CancellationTokenSource cancellation;

            public CountDownTimer(TimeSpan timespan, Action callback)
            {
                this.timespan = timespan;
                this.callback = callback;
                cancellation = new CancellationTokenSource();
            }

            public void Start()
            {
                // A later Stop swaps in a new source, so capturing this one ensures that Stop
                // still cancels the source this timer checks. The new source leaves any later
                // Start unaffected.
                CancellationTokenSource cts = cancellation; // safe copy
                Device.StartTimer(timespan,
                    () =>
                    {
                        // Returning false ends the Device timer. OnCountDown calls Stop from
                        // inside the callback, which then returns true, so the timer ends on the
                        // following tick without invoking the callback again.
                        if(cts.IsCancellationRequested)
                            return false;

                        callback.Invoke();
                        return true;
                    });
            }
            
            public void Stop()
            {
                // Installs a fresh source and cancels the previous one in a single atomic swap.
                Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
            }
        }
    }
}
