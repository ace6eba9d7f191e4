/*
 * Runs a modal card-entry page that validates the typed card details, writes them encrypted into
 * the static fields of CreditCartModel, and then closes itself. The check button disables itself,
 * runs Check, and either shows the first validation message or saves a preference, sends a
 * MessagingCenter message and pops the modal. Cancel saves the preference as false and reports
 * false through the same message name. A text-changed handler caps the card number and CVV entry
 * lengths according to the number typed so far.
 */
using System;
using System.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Renderers;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModel;
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer.Modals {

    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MasterPassCreditCardPage : ContentPage {

        /// <summary>
        /// Serves as the page's BindingContext, so Check reads the values the entries have bound
        /// into it.
        /// </summary>
        private CreditCardPageViewModel viewModel = new CreditCardPageViewModel();

        public MasterPassCreditCardPage(bool canSaveCreditCard = true) {

            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("PaymentPageTitle");
                     
            // When saving is not allowed, the info area is hidden and the box is unchecked, so
            // Check does not require a card name and the check button always takes the
            // unregistered branch.
            if(canSaveCreditCard == false) {
                MasterpassInfoContainer.IsVisible = canSaveCreditCard;
                MasterpassCheckBox.IsChecked = canSaveCreditCard;
            }
            
            BindingContext = viewModel;
        }
        
        async void CheckButton_Clicked(object sender, EventArgs e) {
            
            // Disables the button while the async work runs; a failed check enables it again,
            // while on success it stays disabled because the page is popped.
            EnableToggle((View)sender);

            string result = Check();
            
            if(!String.IsNullOrEmpty(result)) {

                await DisplayAlert(LocalizationHelper.GetString("Info"), result, LocalizationHelper.GetString("Ok"));
                EnableToggle((View)sender);
                return;
            }
            
            // Preferences are saved before the message is sent and before the pop, so any
            // subscriber that reads them sees the new value.
            if(MasterpassCheckBox.IsChecked) {
                await Utils.SaveBoolPreferences(Constants.keyPayWithRegisteredMasterpassCard, true);
                MessagingCenter.Send(this, "CreditCardRegistred",true);
            }
            else {
                await Utils.SaveBoolPreferences(Constants.keyPayWithRegisteredMasterpassCard, false);
                await Utils.SaveStringPreferences(Constants.keySelectedMasterpassCardName,"");
                MessagingCenter.Send(this, "PayWitoutRegisterCard",true);
            }
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            await Shell.Current.Navigation.PopModalAsync();
        }
        
        /// <summary>
        /// Flips the current state instead of setting it, so calls must come in pairs to restore
        /// the button.
        /// </summary>
        void EnableToggle(View view) {
            view.IsEnabled = !view.IsEnabled;
        }
        
        /// <summary>
        /// Returns an empty string when every field passes, otherwise the first localized warning.
        /// Each field is encrypted into CreditCartModel as soon as it passes, so fields that passed
        /// before a failing check keep their new values.
        /// </summary>
        string Check() {
            
            CreditCartModel.TreeD = true;
          
            if(MasterpassCheckBox.IsChecked && String.IsNullOrEmpty(viewModel.CardName)) {
                return LocalizationHelper.GetString("CardNameEmptyWarning");
            }
            CreditCartModel.CardName = CryptionHelper.Encrypt(viewModel.CardName);
            
            if(string.IsNullOrEmpty( viewModel.CardUser)) {
                
                return LocalizationHelper.GetString("CardOwnerNameEmptyWarning");
            }
            
            CreditCartModel.OwnerName = CryptionHelper.Encrypt(viewModel.CardUser);
            
            if(string.IsNullOrEmpty( viewModel.CardNumber )) {
                return LocalizationHelper.GetString("CardNumberEmptyWarning");
            }
            if(CreditCardDigitHelper.CheckCardNumber( viewModel.CardNumber ) == false) {
                return LocalizationHelper.GetString("CardNumberFormatWarning");
            }
            
            // Dashes are stripped before encryption, so "1234-5678" is stored as "12345678".
            CreditCartModel.CreditCardNo = CryptionHelper.Encrypt(viewModel.CardNumber.ToString().Replace("-", string.Empty));
           
            if(string.IsNullOrEmpty(viewModel.CardExpirationDate)) {
                return LocalizationHelper.GetString("CardExpDateFormatWarning");
            }
            if(viewModel.CardExpirationDate.Contains("/") == false) {
                return LocalizationHelper.GetString("CardExpDateFormatWarning");
            }
            
            string[] dates = viewModel.CardExpirationDate.Split('/');
            
            // Input such as "1/2/3" splits into three parts and is rejected here.
            if(dates.Length != 2) {
                return LocalizationHelper.GetString("CardExpDateFormatWarning");
            }
                
            int month = 0;
            try {
                month = Int32.Parse(dates[0]);
            }
            catch(Exception) {
                return LocalizationHelper.GetString("CardExpDateFormatWarning");
            }
            
            if(month > 12) {
                return LocalizationHelper.GetString("CardExpDateFormatWarning");
            }
            
            int year = 0;
            try {
                year = Int32.Parse(dates[1]);
            }
            catch(Exception) {
                return LocalizationHelper.GetString("CardExpDateFormatWarning");
            }
            
            // Only a true result from the helper lets validation continue; false returns the
            // expired warning.
            if(CreditCardDigitHelper.IsExpDateExpired(month, year) == false) {
                return LocalizationHelper.GetString("CardExpDateExpired");
            }
            // Pads one-digit months, so 3 is stored as "03" and 11 as "11".
            if(month < 10) {
                CreditCartModel.ExpireMouth = CryptionHelper.Encrypt("0" + month.ToString());
            }
            else {
                CreditCartModel.ExpireMouth = CryptionHelper.Encrypt(month.ToString());
            }
                
            CreditCartModel.ExpireYear = CryptionHelper.Encrypt(year.ToString());
            
            if(string.IsNullOrEmpty(viewModel.CardCvv)) {
                return LocalizationHelper.GetString("CardCvvEmptyWarning");
            }
                
            CreditCartModel.Cvc = CryptionHelper.Encrypt(viewModel.CardCvv);
            // Joins the year and the zero-padded month: "3/27" gives "2703", and "03/2027" gives
            // "202703".
            CreditCartModel.ExpireYearAndMouth = CryptionHelper.Encrypt(year.ToString() + month.ToString("00"));
            return "";
        }
        
        void CardNumberEntry_TextChanged(object sender, TextChangedEventArgs e) {
            
            BorderlessEntry cardNumberEntry = (BorderlessEntry)sender;
            // Sets the maximum length to the longest card length the helper allows for the current
            // text, plus its separator length, so the typed dashes fit.
            cardNumberEntry.MaxLength = CreditCardDigitHelper.CardNumberLengths( cardNumberEntry.Text ).Max() + CreditCardDigitHelper.SeperetorLength;
            CVVEntry.MaxLength = CreditCardDigitHelper.CVVNumberLengths( cardNumberEntry.Text ).Max();
        }
        
        async void CancelButton_Clicked(object sender, EventArgs e) {
            
            // Marks the registered-card choice as false and reports false through the same message
            // the check button sends with true.
            await Utils.SaveBoolPreferences(Constants.keyPayWithRegisteredMasterpassCard, false);
            MessagingCenter.Send(this, "CreditCardRegistred",false);
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            await Shell.Current.Navigation.PopModalAsync();
        }
        
        void TermsofUseTapGestureRecognizer_Tapped(object sender, EventArgs e) {
            Utils.OpenBrowser("https://www.masterpassturkiye.com/TermsAndConditions.aspx");
        }
        
        async void WhatIsMasterpassTapGestureRecognizer_Tapped(object sender, EventArgs e) {
            // Shows the explanation text as a basic popup that has only an Ok button, pushed
            // modally on the application's main page.
            await Application.Current.MainPage.Navigation.PushModalAsync(new CustomPopUp(CustomPopUp.PopupTypeEnum.Basic, CustomPopUp.HeaderType.Success, LocalizationHelper.GetString("WhatIsMasterpass"), LocalizationHelper.GetString("MasterpassDescription"), null, null, null, LocalizationHelper.GetString("Ok")));
        }
    }
}
