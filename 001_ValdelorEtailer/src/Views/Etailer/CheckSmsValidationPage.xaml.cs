/*
 * Runs a modal page where the user types an SMS verification PIN while a countdown runs. The
 * constructor shows the phone number with a mask and starts a one-second tick that lowers the
 * remaining seconds. When the count reaches zero, the page turns off PIN entry, shows an expiry
 * message and turns on resending. A completed PIN goes to the web API with an action code chosen
 * from the mode. A success result sends an "IsSuccess" message and closes the modal; a resend
 * restarts the countdown only when the server returns code 1.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckSmsValidationPage : ContentPage
	{
		SmsSettingsModel settingsModel;
		private string mode;
		/// <summary>
		/// Seconds left. Each start resets it from SmsValidityTime, and each stop sets it to 0.
		/// </summary>
		private int time;
		CheckSmsValidationPage.CountDownTimer timer;

		public CheckSmsValidationPage(SmsSettingsModel settingsModel, string mode)
		{
			InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");

			this.settingsModel = settingsModel;
			this.mode = mode;

			txtMessage.Text = settingsModel.SmsValidityTime.ToString();
			time = settingsModel.SmsValidityTime;
			txtPhone.Text = Utils.ApplyMask(settingsModel.Phone, "0(XXX) XXX XX XX");

			StartCountDown();
		}

		private void StartCountDown()
		{
			time = settingsModel.SmsValidityTime;

			PINView.IsEnabled = true;
			// Builds a new timer on every start, and the field then points at it. StopCountDown
			// only stops the timer held in the field.
			timer = new CountDownTimer(TimeSpan.FromMilliseconds(1000), OnCountDown);
			timer.Start();
		}

		private void StopCountDown()
		{
			time = 0;

			if (timer != null)
			{
				timer.Stop();

				PINView.IsEnabled = false;
			}
		}

		private void OnCountDown()
		{
			// Runs once per tick. For example, with SmsValidityTime 120 the label shows 119 after
			// the first second, and the expiry branch runs on the 120th tick.
			time--;

			txtMessage.Text = time.ToString();

			if (time == 0)
			{
				StopCountDown();

				// Replaces the number that was just written to txtMessage, so the label shows the
				// expiry text instead of 0.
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

		async Task SendSms()
		{
			SmsSendModel data;
			// "UserRegistration" maps to Action 0, and any other mode maps to Action 1.
			if (mode.Equals("UserRegistration"))
			{
				data = new SmsSendModel
				{
					CustomerGuid = settingsModel.CustomerGuid,
					Action = 0,
					SmsCode = PINView.PINValue
				};
			}
			else
			{
				data = new SmsSendModel
				{
					CustomerGuid = settingsModel.CustomerGuid,
					Action = 1,
					SmsCode = PINView.PINValue
				};
			}

			var response = await WebApiService.CheckSMSCode(SmsSendModel.SetSmsSendObject(data));
			if (response.IsSucceed)
			{
				ResponseInfoModel result = (ResponseInfoModel)response.Data;
				// The page closes only for code 1 with a message of exactly "Success". Code 1 with
				// any other message leaves the page open and shows nothing.
				if (result.Code == 1)
				{
					if (result.Message == "Success")
					{
						MessagingCenter.Send(this, "IsSuccess", true);

						StopCountDown();

						DependencyService.Get<IKeyboardHelper>().HideKeyboard();

						await Shell.Current.Navigation.PopModalAsync();
					}
				}
				else
				{
					await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));


					// Clears the PIN so the user can type the code again.
					PINView.PINValue = string.Empty;
				}
			}
			else
			{
				if (response.ShowError == true)
				{
					await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
				}

				PINView.PINValue = string.Empty;
			}
		}

		async void ReSendSms(object sender, EventArgs e)
		{
			DisableResendButton();

			// Runs before the request is built, so SmsCode is always sent empty on a resend.
			PINView.PINValue = string.Empty;

			SmsSendModel data;
			if (mode.Equals("UserRegistration"))
			{
				data = new SmsSendModel
				{
					CustomerGuid = settingsModel.CustomerGuid,
					Action = 0,
					Phone = settingsModel.Phone,
					SmsCode = PINView.PINValue
				};
			}
			else
			{
				// Outside registration mode, the request carries Email instead of Phone.
				data = new SmsSendModel
				{
					CustomerGuid = settingsModel.CustomerGuid,
					Action = 1,
					Email = settingsModel.Email,
					SmsCode = PINView.PINValue
				};
			}

			var response = await WebApiService.ResendSMSCode(SmsSendModel.SetReSendSmsObject(data));
			if (response.IsSucceed)
			{
				ResponseInfoModel result = (ResponseInfoModel)response.Data;

				if (result.Code == 1)
				{
					PINView.PINValue = string.Empty;

					HideTimeExpiredMessage();

					// Reads SmsValidityTime again, so the full validity window starts over.
					StartCountDown();
				}
				else
				{
					await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));

					// Turns the button back on after a failed resend so the user can retry.
					EnableResendButton();
				}
			}
			else
			{
				if (response.ShowError == true)
				{
					await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
				}

				EnableResendButton();
			}
		}

		async void PINView_PINEntryCompleted(object sender, XFPINView.Helpers.PINCompletedEventArgs e)
		{
			await SendSms();
		}

		async void btnClose_Clicked(object sender, EventArgs eventArgs)
		{
			StopCountDown();

			DependencyService.Get<IKeyboardHelper>().HideKeyboard();

			await Shell.Current.Navigation.PopModalAsync();
		}

		/// <summary>
		/// Lets a Device.StartTimer loop be stopped. Start captures the current token source, and
		/// the tick callback returns false, which ends the loop, once that source is cancelled.
		/// </summary>
		public class CountDownTimer
		{
			private readonly TimeSpan timespan;
			private readonly Action callback;
			private CancellationTokenSource cancellation;

			public CountDownTimer(TimeSpan timespan, Action callback)
			{
				this.timespan = timespan;
				this.callback = callback;
				this.cancellation = new CancellationTokenSource();
			}

			public void Start()
			{
				var cts = this.cancellation;
				Device.StartTimer(this.timespan, () =>
				{
					if (cts.IsCancellationRequested) return false;
					this.callback.Invoke();
					return true;
				});
			}

			public void Stop()
			{
				// Puts a fresh source in place before cancelling the old one. A later Start gets
				// an uncancelled token, and the running loop sees the cancellation on its next
				// tick.
				Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
			}
		}
	}
}
