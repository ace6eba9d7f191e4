/*
 * Shows a Xamarin.Forms page where the user enters a code, and for the Sodexo method also a cell
 * phone, for the payment method passed in. The constructor uses the method's system name to choose
 * which views show and how long the code may be. Save branches on the same name to pick its
 * validation rules and the static PromotionCardModel field that receives the code, then calls
 * PaymentMethodHelper.SavePaymentMethod. Entries bind to the view model, so Save reads the typed
 * values from viewModel. OnAppearing returns to the root page when a preference flag reports that
 * the basket was refreshed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class PromotionCardPage : global::Xamarin.Forms.ContentPage
	{
		private Valdelor.Etailer.Models.PaymentMethodModel pmm;

		/// <summary>
		/// Set as the BindingContext in the constructor, so Save reads the bound CellPhone and Code
		/// from here.
		/// </summary>
		private Valdelor.Etailer.ViewModel.PromotionCardPageViewModel viewModel = new Valdelor.Etailer.ViewModel.PromotionCardPageViewModel();

		public PromotionCardPage (Valdelor.Etailer.Models.PaymentMethodModel pmm)
		{
			InitializeComponent ();
			// Reads the constructor argument because the pmm field is not assigned until two lines
			// later.
			this.Title = Valdelor.Etailer.Models.PaymentMethodModel.GetPaymentFriendlyName(pmm);
			this.BindingContext = viewModel;
			// Must come before SetVisibleInputs, which reads this field.
			this.pmm = pmm;
			SetVisibleInputs();
		}

		private void SetVisibleInputs()
		{
			// If the name matches neither branch, visibility and MaxLength stay as the XAML sets
			// them.
			if (pmm.PaymentMethodSystemName == Valdelor.Etailer.Models.PaymentMethodModel.SodexoCartType)
			{
				TokenFlexCardDisplayView.IsVisible = false;
				SodexoCardDisplayView.IsVisible = true;
				CellPhoneInput.IsVisible = true;
				CodeInput.IsVisible = true;
				// Matches the six-character minimum in Save, so an accepted Sodexo code is exactly
				// six characters long.
				CodeInput.MaxLength = 6;
			}

			if (pmm.PaymentMethodSystemName == Valdelor.Etailer.Models.PaymentMethodModel.TokenFlexCartTypeSystemName)
			{
				SodexoCardDisplayView.IsVisible = false;
				TokenFlexCardDisplayView.IsVisible = true;
				CellPhoneInput.IsVisible = false;
				CodeInput.IsVisible = true;
				// Matches the five-character minimum in Save, so an accepted TokenFlex code is
				// exactly five characters long.
				CodeInput.MaxLength = 5;
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Yields so the preference check and any navigation run after OnAppearing has
			// returned.
			await System.Threading.Tasks.Task.Yield();
			if (Valdelor.Etailer.Helpers.Utils.GetBoolPreferences(Valdelor.Etailer.Services.Constants.keyBasketHasBeenRefreshed))
			{
				Valdelor.Etailer.Helpers.Utils.ShowToast(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Info"), Valdelor.Etailer.Helpers.LocalizationHelper.GetString("BasketHasBeenRefreshedPleaseRetryAgain"), Valdelor.Etailer.Helpers.ToastNotificationType.Warning, 5);
				// The pop is started without awaiting, so the warning toast and the navigation
				// happen together.
				_ = this.Navigation.PopToRootAsync();
			}
		}

		async void Save(object sender, EventArgs e)
		{
			// The else-if chains stop at the first failed check, so only one error toast appears.
			// For example, an empty phone reports only the phone error and leaves Code unchecked.
			bool canContinue = true;

			if (pmm.PaymentMethodSystemName == Valdelor.Etailer.Models.PaymentMethodModel.SodexoCartType)
			{
				if (string.IsNullOrEmpty(viewModel.CellPhone) || string.IsNullOrWhiteSpace(viewModel.CellPhone))
				{
					Valdelor.Etailer.Helpers.Utils.ShowToast(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Info"), Valdelor.Etailer.Helpers.LocalizationHelper.GetString("MobilePhone") + " " + Valdelor.Etailer.Helpers.LocalizationHelper.GetString("IsRequired"), Valdelor.Etailer.Helpers.ToastNotificationType.Error, 2);
					canContinue = false;
				}

				else if (viewModel.CellPhone.Length < Valdelor.Etailer.Helpers.ConstantHelper.PhoneMinLength)
				{
					// Counts the raw typed length, including characters that are stripped later
					// before the phone is stored.
					Valdelor.Etailer.Helpers.Utils.ShowToast(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Info"), Valdelor.Etailer.Helpers.LocalizationHelper.GetString("MobilePhone") + " " + string.Format(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("MinLengthWarning"), Valdelor.Etailer.Helpers.ConstantHelper.PhoneMinLength), Valdelor.Etailer.Helpers.ToastNotificationType.Error, 2);
					canContinue = false;
				}

				else if (string.IsNullOrEmpty(viewModel.Code) || string.IsNullOrWhiteSpace(viewModel.Code))
				{
					Valdelor.Etailer.Helpers.Utils.ShowToast(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Info"), Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Code") + " " + Valdelor.Etailer.Helpers.LocalizationHelper.GetString("IsRequired"), Valdelor.Etailer.Helpers.ToastNotificationType.Error, 2);
					canContinue = false;
				}

				else if (viewModel.Code.Length < 6)
				{
					Valdelor.Etailer.Helpers.Utils.ShowToast(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Info"), Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Code") + " " + string.Format(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("MinLengthWarning"), 6), Valdelor.Etailer.Helpers.ToastNotificationType.Error, 2);
					canContinue = false;
				}
			}

			if (pmm.PaymentMethodSystemName == Valdelor.Etailer.Models.PaymentMethodModel.TokenFlexCartTypeSystemName)
			{
				if (string.IsNullOrEmpty(viewModel.Code) || string.IsNullOrWhiteSpace(viewModel.Code))
				{
					Valdelor.Etailer.Helpers.Utils.ShowToast(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Info"), Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Code") + " " + Valdelor.Etailer.Helpers.LocalizationHelper.GetString("IsRequired"), Valdelor.Etailer.Helpers.ToastNotificationType.Error, 2);
					canContinue = false;
				}

				else if (viewModel.Code.Length < 5)
				{
					Valdelor.Etailer.Helpers.Utils.ShowToast(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Info"), Valdelor.Etailer.Helpers.LocalizationHelper.GetString("Code") + " " + string.Format(Valdelor.Etailer.Helpers.LocalizationHelper.GetString("MinLengthWarning"), 5), Valdelor.Etailer.Helpers.ToastNotificationType.Error, 2);
					canContinue = false;
				}
			}

			if (canContinue)
			{
				// Runs for either method, including TokenFlex, where the phone input is hidden.
				Valdelor.Etailer.Models.PromotionCardModel.CellPhone = Valdelor.Etailer.Helpers.Utils.RemoveSpecialCharacters(viewModel.CellPhone);

				if (pmm.PaymentMethodSystemName == Valdelor.Etailer.Models.PaymentMethodModel.SodexoCartType)
				{
					Valdelor.Etailer.Models.PromotionCardModel.Code = viewModel.Code;
				}

				if (pmm.PaymentMethodSystemName == Valdelor.Etailer.Models.PaymentMethodModel.TokenFlexCartTypeSystemName)
				{
					Valdelor.Etailer.Models.PromotionCardModel.TokenFlexCode = viewModel.Code;
				}

				// Runs only after the code has been written to its static field. The page itself
				// is passed to the helper.
				Valdelor.Etailer.Helpers.PaymentMethodHelper.SavePaymentMethod(this, pmm.PaymentMethodSystemName);
			}
		}
	}
}
