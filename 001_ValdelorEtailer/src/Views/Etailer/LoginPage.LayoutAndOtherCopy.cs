using Valdelor.Etailer.Converters;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Renderers;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class LoginPage : ContentPage
    {
#if LEFT_OUT // another copy's state
        int RetryCount = 0;
#endif

        private BorderlessEntry txtUserName;
        private BorderlessEntry txtPassword;
        private ImageButton visibleeye;
        private ImageButton invisibleeye;
        private StackLayout ContinueAsGuestButtonContainer;

#if LEFT_OUT // another copy's constructor and handlers; the main file's build
        public LoginPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows loading indicator
        /// </summary>
        /// <param name="show">Shows or hides the indicator</param>
        private void ShowLoading(bool show)
        {
            if (show)
            {
                Device.InvokeOnMainThreadAsync(async () => await PopupNavigation.PushAsync(new LoadingIndicator()));
            }
            else
            {
                Device.InvokeOnMainThreadAsync(async () => await PopupNavigation.PopAsync(false));
            }
        }

        /// <summary>
        /// Login button event.
        /// Get the username and password and call the authentication
        /// method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LoginButtonClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtUserName.Text) ||
                string.IsNullOrEmpty(txtPassword.Text))
            {
                //empty fields
                await DisplayAlert(LocalText.message_error, LocalText.message_empty, LocalText.ok);
            }
            else
            {
                ShowLoading(true);
                string authResponse = null;
                string passwordHash = txtPassword.Text.ComputeHMACMD2();
                try
                {
                    authResponse = await authBL.Authenticate(new AuthRequest
                    {
                        Username = txtUserName.Text,
                        Password = passwordHash,
                        ClientSecret = Xamarin.Essentials.DeviceInfo.Name,
                        GrantType = "password"
                    });
                }
                catch (Exception exp)
                {
                    ShowLoading(false);
                    exp.Log(this.GetType().Name);
                    //Exception
                    await DisplayAlert(LocalText.message_error, LocalText.message_server_error, LocalText.ok);
                    return;
                }

                if (string.IsNullOrEmpty(authResponse))
                {
                    //user not found or connection error
                    ShowLoading(false);
                    await DisplayAlert(LocalText.message_error, LocalText.message_user_connection_error, LocalText.ok);
                }
                else
                {
                    //response.error is filled
                    Error error = null;
                    error = JsonConverter.Deserialize<Error>(authResponse);
                    if (!string.IsNullOrEmpty(error.error) || !string.IsNullOrEmpty(error.ResultCode))
                    {
                        ShowLoading(false);
                        if ((!string.IsNullOrEmpty(error.error) && error.error == "200") ||
                            (!string.IsNullOrEmpty(error.ResultCode) && error.ResultCode == "500"))
                        {
                            //either username or password is wrong
                            await DisplayAlert(LocalText.message_error, LocalText.message_user_connection_error, LocalText.ok);
                        }
                        else
                        {
                            //error happened when logging in
                            await DisplayAlert(LocalText.message_error, LocalText.message_login_error + " " + error.message, LocalText.ok);
                        }
                    }
                    else
                    {
                        LoginResponse loginResponse = null;
                        loginResponse = JsonConverter.Deserialize<LoginResponse>(authResponse);
                        if (loginResponse.FirstName == null || loginResponse.LastName == null)
                        {
                            ShowLoading(false);
                            //there is no first and last name
                            await DisplayAlert(LocalText.message_error, LocalText.message_server_error + " " + LocalText.clear_app, LocalText.ok);
                        }
                        else
                        {
                            ShowLoading(false);
                            App.Current.Properties["loggedIn"] = true;
                            App.Current.Properties["loggedInUser"] = loginResponse.Username;
                            App.Current.Properties["loggedInUserFirstName"] = loginResponse.FirstName;
                            App.Current.Properties["loggedInUserLastName"] = loginResponse.LastName;
                            App.Current.MainPage = new AppShell();
                            App.Current.Properties.Remove(AppConstants.LATEST_TOKEN);
                            App.Current.Properties.Add(AppConstants.LATEST_TOKEN, loginResponse.token);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// call register page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RegisterButtonClick(object sender, EventArgs e)
        {
            App.Current.MainPage = new AppShell(true);//this is for register page
        }


        /// <summary>
        /// make password visible or unvisible
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ShowPasswordClicked(System.Object sender, System.EventArgs e)
        {
            ImageButton imageButton = (ImageButton)sender;
            if (imageButton.Source.ToString().Split(':')[1].Trim() == "visibleeye.png")
            {
                visibleeye.IsVisible = false;
                invisibleeye.IsVisible = true;
                txtPassword.IsPassword = false;
                return;
            }
            if (imageButton.Source.ToString().Split(':')[1].Trim() == "invisibleeye.png")
            {
                visibleeye.IsVisible = true;
                invisibleeye.IsVisible = false;
                txtPassword.IsPassword = true;
                return;
            }
        }

        async void ForgetPasswordClicked(System.Object sender, System.EventArgs e)
        {
            ShowLoading(true);
            if (sender != null)
            {
                RetryCount = 0;
            }
            try
            {
                bool resetEmail = false;
                string email = "";
                switch (Application.Current.Properties["Language"])
                {
                    case "En":
                    case "ar":
                        var email_popup = new Pop_Up(LocalText.Enter_vaild_email, new Action<bool, string>(SetResult), false, true, "");
                        await PopupNavigation.PushAsync(email_popup, false);
                        break;
                    case "he":
                        var email_popup_hebrew = new Pop_Up(LocalText.Enter_vaild_email, new Action<bool, string>(SetResult), false, true, "Custom_Popup_hebrew");
                        await PopupNavigation.PushAsync(email_popup_hebrew, false);
                        break;

                }


                async void SetResult(bool userValue, string cmail)
                {
                    email = cmail;
                    resetEmail = userValue;
                    if (resetEmail == true && email != "")
                    {
                        try
                        {
                            await loginBL.PostResetPasswordRequest(new ForgotPasswordRequest
                            {
                                Username = email,
                                ClientSecret = Xamarin.Essentials.DeviceInfo.Version.ToString()
                            });
                        }
                        catch (Exception resetExp)
                        {
                            await ShowResetPasswordFailure(resetExp);
                            return;
                        }
                        ShowLoading(false);
                        switch (Application.Current.Properties["Language"])
                        {
                            case "En":
                            case "ar":
                                var message_popup = new Pop_Up(LocalText.message_reset_password, new Action<bool>(SetPopResult2), false, true);
                                await PopupNavigation.PushAsync(message_popup, true);
                                break;
                            case "he":
                                var message_popup_hebrew = new Pop_Up(LocalText.message_reset_password, new Action<bool>(SetPopResult2), false, true, "Custom_Popup_hebrew");
                                await PopupNavigation.PushAsync(message_popup_hebrew, false);
                                break;

                        }
                    }
                    else
                    {
                        ShowLoading(false);
                    }
                }
            }
            catch (Exception exp)
            {
                ShowLoading(false);
                exp.Log(this.GetType().Name);
                if (RetryCount < MaxRetries)
                {
                    //Reset password Exception
                    RetryCount += 1;
                    switch (Application.Current.Properties["Language"])
                    {
                        case "En":
                        case "ar":
                            var popup = new Pop_Up(LocalText.exception_reset_password + " " + (MaxRetries - RetryCount) + " " + LocalText.exception_reset_password_1, new Action<bool>(SetPopResult), false, true);
                            await PopupNavigation.PushAsync(popup, true);
                            break;
                        case "he":
                            var popup_hebrew = new Pop_Up(LocalText.exception_reset_password + " " + (MaxRetries - RetryCount) + " " + LocalText.exception_reset_password_1, new Action<bool>(SetPopResult), false, true, "Custom_Popup_hebrew");
                            await PopupNavigation.PushAsync(popup_hebrew, true);
                            break;

                    }
                }
                else
                {
                    switch (Application.Current.Properties["Language"])
                    {
                        case "En":
                        case "ar":
                            var message_popup = new Pop_Up(LocalText.exception_max_reset_password, new Action<bool>(SetPopResult2), false, true);
                            await PopupNavigation.PushAsync(message_popup, true);
                            break;
                        case "he":
                            var message_popup_hebrew = new Pop_Up(LocalText.exception_max_reset_password, new Action<bool>(SetPopResult2), false, true, "Custom_Popup_hebrew");
                            await PopupNavigation.PushAsync(message_popup_hebrew, false);
                            break;

                    }

                }

            }
            
        }

        void SetPopResult(bool popResult)
        {
            if (popResult == true)
            {
                ForgetPasswordClicked(null, null);
            }
            else
            {
                RetryCount = 0;
            }
        }
        private async Task ShowResetPasswordFailure(Exception exp)
        {
            ShowLoading(false);
            exp.Log(this.GetType().Name);
            string text;
            Action<bool> action;
            if (RetryCount < MaxRetries)
            {
                RetryCount += 1;
                text = LocalText.exception_reset_password + " " + (MaxRetries - RetryCount) + " " + LocalText.exception_reset_password_1;
                action = SetPopResult;
            }
            else
            {
                text = LocalText.exception_max_reset_password;
                action = SetPopResult2;
            }
            switch (Application.Current.Properties["Language"])
            {
                case "En":
                case "ar":
                    await PopupNavigation.PushAsync(new Pop_Up(text, action, false, true), true);
                    break;
                case "he":
                    await PopupNavigation.PushAsync(new Pop_Up(text, action, false, true, "Custom_Popup_hebrew"), true);
                    break;
            }
        }
        void SetPopResult2(bool popResult)
        {
            if (popResult != true)
            {
                RetryCount = 0;
            }
        }
        /// <summary>
        /// call continue as guest page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ContinueAsGuestButtonClick(object sender, EventArgs e)
        {
            if (!App.Current.Properties.ContainsKey("ContinueAsGuest"))
            {
                App.Current.Properties.Add("ContinueAsGuest", true);
            }
            else
            {
                App.Current.Properties["ContinueAsGuest"] = true;
            }
            await Navigation.PushAsync(new AppShell());
        }
#endif

        /// <summary>
        /// Looks up a resource on the page first, then in the application.
        /// </summary>
        private T Resource<T>(string key)
        {
            if (Resources.TryGetValue(key, out var value) ||
                (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
            {
                return value is OnPlatform<T> platformValue ? (T)platformValue : (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Returns the localized text for the given key.
        /// </summary>
        private string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private void InitializeComponent()
        {
            Visual = VisualMarker.Material;

            string fontFamily = Resource<string>("CustomRegular");
            Color darkFontColor = Resource<Color>("DarkFontColor");
            Color mainColor = Resource<Color>("MainColor");

            // coloured band behind the card
            var backgroundBand = new StackLayout { BackgroundColor = mainColor };
            AbsoluteLayout.SetLayoutBounds(backgroundBand, new Rectangle(0, 0.5, 1, 0.5));
            AbsoluteLayout.SetLayoutFlags(backgroundBand, AbsoluteLayoutFlags.All);

            // logo
            var logoContainer = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                IsClippedToBounds = true
            };
            AbsoluteLayout.SetLayoutBounds(logoContainer, new Rectangle(0.5, 0.1, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(logoContainer, AbsoluteLayoutFlags.All);
            logoContainer.Children.Add(new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Source = "logo.png",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 200
            });

            var form = new StackLayout();

            // user name
            form.Children.Add(new Label
            {
                FontFamily = fontFamily,
                FontSize = 15,
                Text = Translate("UserNameHint"),
                TextColor = darkFontColor
            });
            txtUserName = new BorderlessEntry
            {
                Text = "",
                TextColor = darkFontColor,
                Keyboard = Keyboard.Email
            };
            form.Children.Add(new Frame
            {
                Style = Resource<Style>("FrameStyle"),
                Content = txtUserName
            });

            // password caption and forgot password link
            var passwordHeader = new Grid { HeightRequest = 20 };
            passwordHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            passwordHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            var passwordLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = fontFamily,
                FontSize = 15,
                Text = Translate("PasswordHint"),
                TextColor = darkFontColor
            };
            passwordHeader.Children.Add(passwordLabel, 0, 0);
            var forgotPasswordLabel = new Label
            {
                TextDecorations = TextDecorations.Underline,
                HorizontalTextAlignment = TextAlignment.End,
                FontFamily = fontFamily,
                FontSize = 12,
                Text = Translate("ForgotPassword"),
                TextColor = darkFontColor
            };
            var forgotPasswordTap = new TapGestureRecognizer();
            forgotPasswordTap.Tapped += ForgetPasswordClicked;
            forgotPasswordLabel.GestureRecognizers.Add(forgotPasswordTap);
            passwordHeader.Children.Add(forgotPasswordLabel, 1, 0);
            form.Children.Add(passwordHeader);

            // password with show / hide buttons
            var passwordGrid = new Grid();
            passwordGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            passwordGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            txtPassword = new BorderlessEntry
            {
                Text = "",
                TextColor = darkFontColor,
                IsPassword = true
            };
            passwordGrid.Children.Add(txtPassword, 0, 0);

            Thickness eyePadding = Device.RuntimePlatform == Device.Android ? new Thickness(12) : new Thickness(0);
            visibleeye = new ImageButton
            {
                HeightRequest = 12,
                Padding = eyePadding,
                IsVisible = false,
                Source = "visibleeye.png",
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent
            };
            visibleeye.Clicked += ShowPasswordClicked;
            passwordGrid.Children.Add(visibleeye, 1, 0);
            invisibleeye = new ImageButton
            {
                HeightRequest = 12,
                Padding = eyePadding,
                IsVisible = true,
                Source = "invisibleeye.png",
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent
            };
            invisibleeye.Clicked += ShowPasswordClicked;
            passwordGrid.Children.Add(invisibleeye, 1, 0);
            form.Children.Add(new Frame
            {
                Style = Resource<Style>("FrameStyle"),
                Content = passwordGrid
            });

            // login
            var loginButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Resource<Color>("ButtonColor"),
                BorderColor = Resource<Color>("ButtonColor"),
                BorderWidth = 2,
                CornerRadius = 10,
                FontFamily = fontFamily,
                FontSize = 20,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Resource<Color>("ButtonTextColor"),
                WidthRequest = 200
            };
            loginButton.Clicked += LoginButtonClick;
            loginButton.Text = Translate("Login");
            form.Children.Add(loginButton);

            // register
            var noAccountLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = fontFamily,
                FontSize = 15,
                TextColor = darkFontColor
            };
            noAccountLabel.Text = Translate("DontHaveAnAccount");
            form.Children.Add(noAccountLabel);

            var registerButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.White,
                BorderColor = mainColor,
                BorderWidth = 2,
                CornerRadius = 10,
                FontFamily = fontFamily,
                FontSize = 20,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 200
            };
            registerButton.Clicked += RegisterButtonClick;
            registerButton.Text = Translate("Register");
            registerButton.SetDynamicResource(Button.TextColorProperty, "MainColor");
            form.Children.Add(registerButton);

            // continue as guest
            ContinueAsGuestButtonContainer = new StackLayout();
            var orLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = fontFamily,
                FontSize = 15,
                TextColor = darkFontColor
            };
            orLabel.Text = Translate("Or");
            ContinueAsGuestButtonContainer.Children.Add(orLabel);

            var guestButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = mainColor,
                BorderColor = mainColor,
                BorderWidth = 2,
                CornerRadius = 10,
                FontFamily = fontFamily,
                FontSize = 20,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("ContinueAsGuest"),
                TextColor = Color.White
            };
            guestButton.Clicked += ContinueAsGuestButtonClick;
            ContinueAsGuestButtonContainer.Children.Add(guestButton);
            form.Children.Add(ContinueAsGuestButtonContainer);

            // card holding the form
            var card = new PancakeView
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(25),
                Border = new Border { Color = mainColor, Thickness = 2 },
                BackgroundColor = Color.White,
                CornerRadius = new CornerRadius(35),
                Shadow = new DropShadow { Color = Color.LightGray },
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = form
            };
            AbsoluteLayout.SetLayoutBounds(card, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(card, AbsoluteLayoutFlags.All);

            var root = new AbsoluteLayout { BackgroundColor = Resource<Color>("MainBgColor") };
            root.Children.Add(backgroundBand);
            root.Children.Add(logoContainer);
            root.Children.Add(card);

            Content = root;
        }
    }
}
