/*
 * Drives a profile form that works both as a sign-up page and as an edit page for a registered
 * user, choosing the mode from UserHelper.GetInstance.IsRegister. On creation it fetches customer
 * settings, and SetVisibility uses them to show, hide and require fields. It then loads either the
 * stored customer or blank registration data into customerModel, builds the consent and contract
 * labels with GenerateContractLabels, and copies the model into the entries in setElements. The
 * settings also go into the static requiredModel, which the save path later hands to form
 * validation before the customer is updated.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class UserRegistrationPage : ContentPage
  {
    /// <summary>
    /// Static, so it is shared by every instance of this page; it is written only in SetVisibility
    /// and read in SaveCustomerAsync, so a save validates against the settings from the most recent
    /// successful load of any instance.
    /// </summary>
    static CustomerSettingsModel requiredModel;
    CustomerSettingsResponseModel customerSettingsResponseModel;
    RegisterInfoResponseModel registerInfoResponse;
    /// <summary>
    /// Assigned only in GetCustomerInfo, where it receives the same object as registerInfoResponse;
    /// the sign-up path leaves it unset.
    /// </summary>
    RegisterInfoResponseModel customerInfoResponse;
    CustomerModel customerModel;
    /// <summary>
    /// Order matters: setElements selects index 0 for "M" and 1 for "F", matching the positions in
    /// this list.
    /// </summary>
    List<string> GenderList = new List<string> { "M", "F" };
    /// <summary>
    /// Registered users get the delete view, and new users get the password fields; SetVisibility
    /// later applies the rest of the mode-specific state once the settings arrive.
    /// </summary>
    public UserRegistrationPage()
    {
      InitializeComponent();
      NavigationPage.SetBackButtonTitle(this, "");
      Title = LocalizationHelper.GetString("Profile");
      customerModel = new CustomerModel();
      if (!UserHelper.GetInstance.IsRegister)
      {
        PasswordEntry.IsVisible = true;
        ConfirmPasswordEntry.IsVisible = true;
      }
      else
      {
        DeleteUserView.IsVisible = true;
      }
      // Not awaited (the target is async void), so the constructor returns before any data is
      // loaded and the form fills in later.
      GetCustomerSetting();
      //Logging
      DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(Title, nameof(UserRegistrationPage));
    }
    /// <summary>
    /// Starts the spinner on the main thread, then awaits the settings fetch; whichever path
    /// completes stops the spinner again.
    /// </summary>
    async void GetCustomerSetting()
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        indicator.IsRunning = true;
      });
      await GetCustomerSettingAsync();
    }
    /// <summary>
    /// On failure the spinner is stopped and the form stays hidden, because SetVisibility is
    /// reached only on success.
    /// </summary>
    internal async Task GetCustomerSettingAsync()
    {
      var result = await WebApiService.GetCustomerSetting();
      if (result.IsSucceed)
      {
        // Assumes a successful result carries a CustomerSettingsResponseModel in Data; the cast
        // throws for any other type.
        customerSettingsResponseModel = (CustomerSettingsResponseModel)result.Data;
        // SetVisibility is async void and is not awaited, so this method returns while the
        // customer or registration fetch is still running.
        SetVisibility();
      }
      else
      {
        Device.BeginInvokeOnMainThread(() =>
        {
          indicator.IsRunning = false;
        });
        if (result.ShowError)
        {
          await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
        }
      }
    }
    async void SetVisibility()
    {
      if (customerSettingsResponseModel != null)
      {
        requiredModel = customerSettingsResponseModel.CustomerSettings;
      }

      // The contact-info title follows the phone flag, not a flag of its own.
      ContactInfoTitle.IsVisible = customerSettingsResponseModel.CustomerSettings.PhoneEnabled;
      CompanyEntry.IsVisible = customerSettingsResponseModel.CustomerSettings.CompanyEnabled;
      CompanyEntry.IsRequired = customerSettingsResponseModel.CustomerSettings.CompanyRequired;
      // The mobile phone entry is driven by the Fax settings, and setElements likewise fills it
      // from the model's Fax value.
      MobilePhoneEntry.IsVisible = customerSettingsResponseModel.CustomerSettings.FaxEnabled;
      MobilePhoneEntry.IsRequired = customerSettingsResponseModel.CustomerSettings.FaxRequired;
      PhoneEntry.IsVisible = customerSettingsResponseModel.CustomerSettings.PhoneEnabled;
      PhoneEntry.IsRequired = customerSettingsResponseModel.CustomerSettings.PhoneRequired;

      UserNameEntry.IsVisible = customerSettingsResponseModel.CustomerSettings.UserNameEnabled;
      LoyaltyCardNumberEntry.IsVisible = customerSettingsResponseModel.CustomerSettings.OBEnableLoyaltyCard;

      // Loyalty card length limits come straight from settings; for example, a minimum of 8 and a
      // maximum of 16 bound the entry to 8 to 16 characters.
      LoyaltyCardNumberEntry.MaxLength = customerSettingsResponseModel.CustomerSettings.OBLoyaltyCardDigitMax;
      LoyaltyCardNumberEntry.MinLength = customerSettingsResponseModel.CustomerSettings.OBLoyaltyCardDigitMin;

      rowBirthDate.IsVisible = customerSettingsResponseModel.CustomerSettings.DateOfBirthEnabled;
      rowEducation.IsVisible = customerSettingsResponseModel.CustomerSettings.EducationStatusEnabled;
      rowGender.IsVisible = customerSettingsResponseModel.CustomerSettings.GenderEnabled;
      rowJob.IsVisible = customerSettingsResponseModel.CustomerSettings.JobEnabled;
      rowMarital.IsVisible = customerSettingsResponseModel.CustomerSettings.MaritalStatusEnabled;
      rowBirthPlaceCity.IsVisible = customerSettingsResponseModel.CustomerSettings.PlaceOfBirthEnabled;
      // Both birth-place rows share one flag; setElements can still hide the city row afterwards
      // when no cities are available.
      rowBirthPlaceCountry.IsVisible = customerSettingsResponseModel.CustomerSettings.PlaceOfBirthEnabled;

      if (customerSettingsResponseModel.CustomerSettings.GenderEnabled)
      {
        rowGender.ItemsSource = GenderList;
      }

      // Shown unconditionally here, but this runs before GenerateContractLabels, so in sign-up
      // mode SetGDPRConsents can hide both this and Contracts again.
      Letters.IsVisible = true;

      if (customerSettingsResponseModel.CustomerSettings.AcceptPrivacyPolicyEnabled)
      {
        Contracts.IsVisible = true;
      }


      // Registered users cannot untick the contract box because it is pre-checked and disabled,
      // which is why SaveCustomerAsync checks the box only for sign-ups.
      if (UserHelper.GetInstance.IsRegister)
      {
        UserNameEntry.IsEnabled = customerSettingsResponseModel.CustomerSettings.AllowUsersToChangeUsernames;
        PasswordEntry.IsVisible = false;
        ConfirmPasswordEntry.IsVisible = false;
        Contracts.IsEnabled = false;
        chkContracts.IsChecked = true;
        // Awaited so the scroll view appears only after the info call returns; a failed call still
        // reaches the lines below, showing the form with whatever fields were set.
        await GetCustomerInfo();
      }
      else
      {
        // The email entry is enabled only in sign-up mode; the registered branch leaves it
        // unchanged.
        EmailEntry.IsEnabled = true;
        await GetRegisterInfo();
      }
      MainScrollView.IsVisible = true;
      Device.BeginInvokeOnMainThread(() =>
      {
        indicator.IsRunning = false;
      });
    }
    private async Task GetCustomerInfo()
    {
      var result = await WebApiService.GetCustomerInfo();
      if (result.IsSucceed)
      {
        // Both fields point at the same response object.
        registerInfoResponse = customerInfoResponse = (RegisterInfoResponseModel)result.Data;

        // Replaces the empty model created in the constructor; on failure that empty model stays,
        // and the entries are not filled.
        customerModel = customerInfoResponse.CustomerInfo;
        // Labels are built before setElements runs, so the newsletter checkbox can be set twice:
        // there and again in setElements.
        GenerateContractLabels(customerInfoResponse, RegisterOrCustomer.Customer);
        await setElements();
      }
      else
      {
        if (result.ShowError)
        {
          await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
        }
      }
    }
    private async Task GetRegisterInfo()
    {

      var result = await WebApiService.GetRegisterInfo();
      if (result.IsSucceed)
      {
        registerInfoResponse = (RegisterInfoResponseModel)result.Data;

        customerModel = registerInfoResponse.CustomerInfo;
        // Register mode routes GenerateContractLabels to the GDPR list or to the plain newsletter
        // and privacy-contract text.
        GenerateContractLabels(registerInfoResponse, RegisterOrCustomer.Register);
        await setElements();
      }
      else
      {
        if (result.ShowError)
        {
          await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
        }
      }

    }

    void SetGDPRConsents(List<GdprConsentsModel> gdprConsents)
    {
      Contracts.IsVisible = false;
      Letters.IsVisible = false;
      GdprConsentsHousing.IsVisible = true;

      // Iterates customerModel.GdprConsents and appends to GdprConsentsHousing without clearing
      // it, so each call adds another full set of rows.
      foreach (var item in customerModel.GdprConsents)
      {
        StackLayout consent = new StackLayout();
        // The checkbox and label inherit this binding context, so their paths resolve against the
        // consent item's Accepted and Message properties.
        consent.BindingContext = item;

        Grid grid = new Grid();
        grid.HeightRequest = 60;
        // A 10:90 star split gives the checkbox column one tenth of the row width and the message
        // column the rest.
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(90, GridUnitType.Star) });

        CheckBox checkbox = new CheckBox();
        // CheckBox.IsChecked binds two-way by default, so ticking the box writes back to the
        // item's Accepted value.
        checkbox.SetBinding(CheckBox.IsCheckedProperty, "Accepted");


        Label lbl = new Label
        {
          HorizontalOptions = LayoutOptions.Start,
          VerticalOptions = LayoutOptions.CenterAndExpand
        };
        lbl.SetBinding(Label.TextProperty, "Message");

        grid.Children.Add(checkbox, 0, 0);
        grid.Children.Add(lbl, 1, 0);

        consent.Children.Add(grid);

        GdprConsentsHousing.Children.Add(consent);
      }

    }

    void GenerateContractLabels(RegisterInfoResponseModel InfoResponse, RegisterOrCustomer registerOrCustomer)
    {
      // Customer mode, used for registered users, builds tappable rich-text labels; the else
      // branch handles sign-up.
      if (registerOrCustomer == RegisterOrCustomer.Customer)
      {
        // When a commercial-message body exists, the letters label becomes lead-in text, a
        // tappable underlined link and a closing phrase; otherwise it shows a plain newsletter
        // prompt.
        if (!string.IsNullOrEmpty(InfoResponse.AcceptCommercialMessagePermissionBody))
        {
          lettersHeader.Text = LocalizationHelper.GetString("InformationAndConsentForm");

          var tapCommercialMessageAndInformationTextConsentFormApproval = new TapGestureRecognizer();
          tapCommercialMessageAndInformationTextConsentFormApproval.Tapped += CommercialMessageAndInformationTextConsentFormApproval_Tapped;

          var span_forSignificantNews = new Span { Text = LocalizationHelper.GetString("ForSignificantNews"), TextDecorations = TextDecorations.None };
          var span_commercialMessageAndInformationTextConsentFormApproval = new Span
          {
            Text = LocalizationHelper.GetString("CommercialMessageAndInformationTextConsentFormText"),
            TextColor = (Color)Application.Current.Resources["TextColorDark"],
            TextDecorations = TextDecorations.Underline,
          };
          // The tap recognizer sits on the span, so only the underlined link text reacts to taps,
          // not the whole label.
          span_commercialMessageAndInformationTextConsentFormApproval.GestureRecognizers.Add(tapCommercialMessageAndInformationTextConsentFormApproval);
          var spanReadAndAccept = new Span { Text = LocalizationHelper.GetString("ReadAndAccept") };

          FormattedString lettersText = new FormattedString();
          lettersText.Spans.Add(span_forSignificantNews);
          lettersText.Spans.Add(span_commercialMessageAndInformationTextConsentFormApproval);
          lettersText.Spans.Add(spanReadAndAccept);

          lattersLabel.FormattedText = lettersText;
        }
        else
        {
          lettersHeader.Text = LocalizationHelper.GetString("NewsLetter");
          lattersLabel.Text = LocalizationHelper.GetString("AllowNewsLetter");
        }

        // With a membership-contract body, the contracts label holds three separately tappable
        // links (membership contract, privacy notice, explicit consent) joined by plain connector
        // spans in the order added below.
        if (!string.IsNullOrEmpty(InfoResponse.AcceptMemberShipContractBody))
        {
          contractsHeader.Text = LocalizationHelper.GetString("Contracts");

          var span_membershipContract = new Span { Text = LocalizationHelper.GetString("MembershipContract"), TextColor = (Color)Application.Current.Resources["TextColorDark"], TextDecorations = TextDecorations.Underline };
          var span_onMembershipContract = new TapGestureRecognizer();
          span_onMembershipContract.Tapped += MembershipContract_Tapped;
          span_membershipContract.GestureRecognizers.Add(span_onMembershipContract);
          var spanSuffix = new Span { Text = LocalizationHelper.GetString("MembershipContractSuffix") };

          var span_privacyNotice = new Span { Text = LocalizationHelper.GetString("PrivacyNotice"), TextColor = (Color)Application.Current.Resources["TextColorDark"], TextDecorations = TextDecorations.Underline };
          var span_onPrivacyNotice = new TapGestureRecognizer();
          span_onPrivacyNotice.Tapped += PrivacyNotice_Tapped;
          span_privacyNotice.GestureRecognizers.Add(span_onPrivacyNotice);

          var spanAnd = new Span { Text = LocalizationHelper.GetString("And") };
          var span_explicitConsentText = new Span { Text = LocalizationHelper.GetString("ExplicitConsentText"), TextColor = (Color)Application.Current.Resources["TextColorDark"], TextDecorations = TextDecorations.Underline };
          var span_onExplicitConsentText = new TapGestureRecognizer();
          span_onExplicitConsentText.Tapped += ExplicitConsentText_Tapped;
          span_explicitConsentText.GestureRecognizers.Add(span_onExplicitConsentText);

          var spanSuffixExplicitConsent = new Span { Text = LocalizationHelper.GetString("ExplitConsentTextSuffix") };

          FormattedString contractsText = new FormattedString();
          contractsText.Spans.Add(span_membershipContract);
          contractsText.Spans.Add(spanSuffix);
          contractsText.Spans.Add(span_privacyNotice);
          contractsText.Spans.Add(spanAnd);
          contractsText.Spans.Add(span_explicitConsentText);
          contractsText.Spans.Add(spanSuffixExplicitConsent);

          contractsLabel.FormattedText = contractsText;
        }
        else
        {
          // Fallback contract label: a tappable privacy-contract link followed by postfix text.
          contractsHeader.Text = LocalizationHelper.GetString("PrivacyContract");
          var spanText = new Span { Text = LocalizationHelper.GetString("PrivacyContractPrefixText") };
          var spanContract = new Span
          {
            Text = LocalizationHelper.GetString("PrivacyContract"),
            TextColor = (Color)Application.Current.Resources["TextColorDark"],
            TextDecorations = TextDecorations.Underline
          };
          var span_onContract = new TapGestureRecognizer();
          span_onContract.Tapped += PrivacyContract_Tapped;
          spanContract.GestureRecognizers.Add(span_onContract);
          var spanPostFix = new Span { Text = LocalizationHelper.GetString("PrivacyContractPostfixText") };

          FormattedString fsContract = new FormattedString();
          fsContract.Spans.Add(spanContract);
          fsContract.Spans.Add(spanPostFix);

          contractsLabel.FormattedText = fsContract;
        }
      }
      else
      {
        // Sign-up mode prefers the server's GDPR consent list; with none, it falls back to the
        // newsletter checkbox and the privacy-contract link.
        if (customerModel.GdprConsents != null)
        {
          SetGDPRConsents(customerModel.GdprConsents);
        }
        else
        {
          lettersHeader.Text = LocalizationHelper.GetString("NewsLetter");
          lattersLabel.Text = LocalizationHelper.GetString("AllowNewsLetter");
          // Seeds the checkbox from the model; setElements assigns the same value again
          // afterwards.
          chkLetters.IsChecked = customerModel.Newsletter;
          contractsHeader.Text = LocalizationHelper.GetString("PrivacyContract");
          var spanText = new Span { Text = LocalizationHelper.GetString("PrivacyContractPrefixText") };
          var spanContract = new Span
          {
            Text = LocalizationHelper.GetString("PrivacyContract"),
            TextColor = (Color)Application.Current.Resources["TextColorDark"],
            TextDecorations = TextDecorations.Underline
          };
          var span_onContract = new TapGestureRecognizer();
          span_onContract.Tapped += PrivacyContract_Tapped;
          spanContract.GestureRecognizers.Add(span_onContract);
          var spanPostFix = new Span { Text = LocalizationHelper.GetString("PrivacyContractPostfixText") };

          FormattedString fsContract = new FormattedString();
          fsContract.Spans.Add(spanContract);
          fsContract.Spans.Add(spanPostFix);

          contractsLabel.FormattedText = fsContract;
        }
      }
    }

    private async Task setElements()
    {
      FirstNameEntry.Text = customerModel.FirstName;
      LastNameEntry.Text = customerModel.LastName;
      EmailEntry.Text = customerModel.Email;
      UserNameEntry.Text = customerModel.Username;
      CompanyEntry.Text = customerModel.Company;
      LoyaltyCardNumberEntry.Text = customerModel.LoyaltyCardNumber;
      // Phone values are formatted through each entry's own TextMask before display.
      PhoneEntry.Text = Utils.ApplyMask(customerModel.Phone, PhoneEntry.TextMask);
      MobilePhoneEntry.Text = Utils.ApplyMask(customerModel.Fax, MobilePhoneEntry.TextMask);
      chkLetters.IsChecked = customerModel.Newsletter;

      //Birth country
      spnBirthCountry.ItemsSource = customerModel.AvailableCountries;
      spnBirthCountry.SelectedItem = customerModel.BirthCountryId;

      //Birth city
      if (customerModel.AvailableCities != null && customerModel.AvailableCities.Count > 0)
      {
        spnBirthCity.ItemsSource = customerModel.AvailableCities;
        spnBirthCity.SelectedItem = customerModel.BirthCityId;
      }
      else
      {
        rowBirthPlaceCity.IsVisible = false;
      }

      //Education
      spnEducationStatus.ItemsSource = customerModel.AvailableEducationStatuses;

      //Marital
      spnMaritalStatus.ItemsSource = customerModel.AvailableMaritalStatuses;

      //Job
      spnJob.ItemsSource = customerModel.AvailableJobs;

      //Customer Type
      if (customerModel.AvailableCustomerTypes.Count > 0)
      {
        CustomerTypeEntry.ItemsSource = customerModel.AvailableCustomerTypes;
        // Matches on the string form of CustomerType; for example, CustomerType 2 selects the item
        // whose Value is "2". With no match, FirstOrDefault yields null and nothing is selected.
        CustomerTypeEntry.SelectedItem = customerModel.AvailableCustomerTypes.Where(c => c.Value.Equals(customerModel.CustomerType.ToString())).FirstOrDefault();
        CustomerTypeEntry.IsVisible = true;
      }
      else
        CustomerTypeEntry.IsVisible = false;

      // Any gender other than "M" or "F" leaves the picker selection untouched.
      if (!string.IsNullOrEmpty(customerModel.Gender))
      {
        if (customerModel.Gender == "M")
          rowGender.SelectedItem = 0;
        else if (customerModel.Gender == "F")
          rowGender.SelectedItem = 1;
      }
    }


    async void BtnSaveClicked(object sender, EventArgs e)
    {
      // This first call is paired with one more call on each normal exit path of
      // SaveCustomerAsync: invalid form, contract warning, or completed update.
      Utils.EnableToggle(btnSaveCustomer);
      await SaveCustomerAsync();
    }
    async Task SaveCustomerAsync()
    {
      // Validation uses the shared settings captured by SetVisibility, so it depends on a settings
      // load having succeeded.
      var valid = await ValidateFormAsync(requiredModel);
      if (valid)
      {
        // Only new sign-ups must tick the contract box while it is shown; registered users get it pre-checked and
        // disabled in SetVisibility.
        if (!UserHelper.GetInstance.IsRegister)
        {
          // The check applies only while the contract section is visible; when SetGDPRConsents has
          // hidden it, sign-ups pass without ticking it.
          if (Contracts.IsVisible && !chkContracts.IsChecked)
          {
            await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("SignUpContractWarning"), LocalizationHelper.GetString("Ok"));
            Utils.EnableToggle(btnSaveCustomer);
            return;
          }
        }
        // The spinner surrounds only the update call, and it stops once UpdateCustomerInfo
        // completes normally.
        Device.BeginInvokeOnMainThread(() =>
        {
          indicator.IsRunning = true;
        });
        await UpdateCustomerInfo();
        Device.BeginInvokeOnMainThread(() =>
        {
          indicator.IsRunning = false;
        });
        Utils.EnableToggle(btnSaveCustomer);
      }
      else
      {
        Utils.EnableToggle(btnSaveCustomer);
      }
    }
  }
}
