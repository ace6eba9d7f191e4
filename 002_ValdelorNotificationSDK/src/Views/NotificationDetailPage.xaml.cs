/*
 * Shows one push notification in a page that works either as a modal or as a pushed page. A
 * notification model is passed in directly or parsed from a JSON string. ProcessTheNotification
 * then fills the labels, image or web view according to the push type. It hides fields that have
 * no value and sets up an optional extra-data button. Last, it reports the notification as read.
 * The extra-data type and value parsed at setup are kept in fields and later handed to the
 * registered INotificationEventManager when the button is tapped.
 */
using Newtonsoft.Json;
using Valdelor.NotificationSDK.Enums;
using Valdelor.NotificationSDK.Helpers;
using Valdelor.NotificationSDK.Interfaces;
using Valdelor.NotificationSDK.Models.Response;
using Valdelor.NotificationSDK.Service;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.NotificationSDK.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailPage : ContentPage
    {
        /// <summary>
        /// Set by the model or JSON constructor; every later step reads it.
        /// </summary>
        private NotificationApiModel model;
        private bool IsModalPage;
        private readonly string PDF_DOCS_ROOT_PATH = "https://docs.google.com/viewer?embedded=true&url=";


        /// <summary>
        /// Lower-cased key and raw value from ExtraData, filled by SetExtraDataButton and read when
        /// the extra-data button is tapped.
        /// </summary>
        private string ExtraDataType = string.Empty;
        private string Data = string.Empty;
        public NotificationDetailPage(bool isModalPage)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = NotificationLocalizationHelper.GetString("NotificationDetail");

            IsModalPage = isModalPage;
            // As a pushed page, the modal-style chrome is replaced: white background, padding,
            // full-height layout and no close button.
            if (!IsModalPage)
            {
                BackgroundColor = Color.White;
                MainContiner.Padding = new Thickness(10);
                btnClose.IsVisible = false;
                MainContiner.VerticalOptions = LayoutOptions.FillAndExpand;
                MainFrame.VerticalOptions = LayoutOptions.StartAndExpand;
            }

        }
        public NotificationDetailPage(NotificationApiModel pushNotification, bool isModalPage) : this(isModalPage)
        {
            this.model = pushNotification;
            ProcessTheNotification();
        }

        private void ProcessTheNotification()
        {
            switch (model.PushType)
            {
                case Enums.Enums.PushTypes.Basit:
                    lblTitle.Text = model.Title;
                    lblTimePeriod.Text = model.NotificationPeriod;
                    // Replaces the two-character sequence backslash-n with a real line break, so
                    // "a\nb" shows on two lines; a null or empty message is passed through as is.
                    lblMessage.Text = string.IsNullOrEmpty(model.Message) ? model.Message : model.Message.Replace(@"\n", Environment.NewLine);
                    lblMessageDetail.Text = model.MessageDetail;
                    break;
                case Enums.Enums.PushTypes.Resim:
                    lblTitle.Text = model.Title;
                    lblImageTitle.Text = model.ImageTitle;
                    lblTimePeriod.Text = model.NotificationPeriod;
                    // This push type reuses lblMessageDetail for the image summary, which is why
                    // SetVisibilities checks both fields for that label.
                    lblMessageDetail.Text = model.ImageSummary;
                    lblMessage.Text = string.IsNullOrEmpty(model.Message) ? model.Message : model.Message.Replace(@"\n", Environment.NewLine);
                    ImageViwerContainer.IsVisible = true;
                    imgPicture.Source = model.ImageURL;
                    break;
                case Enums.Enums.PushTypes.HTML:
                    lblTitle.Text = model.Title;
                    lblTimePeriod.Text = model.NotificationPeriod;
                    lblMessageDetail.Text = model.MessageDetail;
                    lblMessage.Text = string.IsNullOrEmpty(model.Message) ? model.Message : model.Message.Replace(@"\n", Environment.NewLine);
                    WebViwerContainer.IsVisible = true;
                    WebViwer.Source = CheckAndEditUrl(model.TargetURL);

                    break;

                // Unknown push types fill nothing, but the visibility, button and read steps below
                // still run.
                default:
                    break;


            }
            SetVisibilities();
            SetExtraDataButton();
            SetNotificationIsRead();
        }


        private void SetVisibilities()
        {
            if (string.IsNullOrEmpty(model.Title))
            {
                lblTitle.IsVisible = false;
            }
            if (string.IsNullOrEmpty(model.ImageTitle))
            {
                lblImageTitle.IsVisible = false;
            }
            if (string.IsNullOrEmpty(model.Message))
            {
                lblMessage.IsVisible = false;
            }
            // Hidden only when both possible sources of its text are empty.
            if (string.IsNullOrEmpty(model.MessageDetail) && string.IsNullOrEmpty(model.ImageSummary))
            {
                lblMessageDetail.IsVisible = false;
            }
            if (string.IsNullOrEmpty(model.NotificationPeriod))
            {
                lblTimePeriod.IsVisible = false;
            }
        }

        private WebViewSource CheckAndEditUrl(string targetURL)
        {
            var editedUrl = string.Empty;

            if (!string.IsNullOrEmpty(targetURL) && targetURL.ToLowerInvariant().Contains(".pdf") && !targetURL.ToLowerInvariant().Contains(PDF_DOCS_ROOT_PATH))
            {
                editedUrl = PDF_DOCS_ROOT_PATH + targetURL;
            }
            else
            {
                editedUrl = targetURL;
            }
            return editedUrl;
        }

        private async void SetNotificationIsRead()
        {
            // Only unread notifications (IsRead == 0) are reported. The refresh message is sent
            // after the server call has been awaited, so list subscribers can reload.
            if (model.IsRead == 0)
            {
                await NotificationWebApiService.SetPushIsRead(model.Id, Enums.Enums.EventType.NotificationIsRead);
                MessagingCenter.Send<NotificationDetailPage, bool>(this, "NotificationListNeedsToBeRefreshed", true);
            }
        }
        /// <summary>
        /// Builds the page from a JSON payload. If the payload fails to parse, model stays null and
        /// nothing is filled in.
        /// </summary>
        public NotificationDetailPage(string data, bool isModalPage) : this(isModalPage)
        {
            // Replaces the process-wide Json.NET defaults, which affects every later JsonConvert
            // call that relies on them.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };
            try
            {
                this.model = JsonConvert.DeserializeObject<NotificationApiModel>(data);
                ProcessTheNotification();
            }
            catch (Exception)
            {

            }
        }

        private void SetExtraDataButton()
        {
            if (!string.IsNullOrEmpty(model.ExtraData))
            {
                // "product=42" gives type "product" and value "42". A value with no '=' or with
                // more than one, such as "a=b=c", leaves the fields unchanged, so with the empty
                // defaults the button ends up hidden.
                var splittedExtraData = model.ExtraData.Split('=');
                if (splittedExtraData.Length == 2)
                {
                    ExtraDataType = splittedExtraData[0];
                    ExtraDataType = ExtraDataType.ToLowerInvariant();
                    Data = splittedExtraData[1];
                }

                ExtraDataButtonContainer.IsVisible = true;

                // Comparisons are exact and run on the lower-cased type. The category, search and
                // manufacturer types share one label.
                if (ExtraDataType.Equals("product"))
                {
                    ExtraDataButton.Text = NotificationLocalizationHelper.GetString("GoToProduct");
                }
                else if (ExtraDataType.Equals("category"))
                {
                    ExtraDataButton.Text = NotificationLocalizationHelper.GetString("ShowProducts");
                }
                else if (ExtraDataType.Equals("search"))
                {
                    ExtraDataButton.Text = NotificationLocalizationHelper.GetString("ShowProducts");
                }
                else if (ExtraDataType.Equals("manufacturer"))
                {
                    ExtraDataButton.Text = NotificationLocalizationHelper.GetString("ShowProducts");
                }
                else
                {
                    ExtraDataButtonContainer.IsVisible = false;
                }
            }
            else
            {
                ExtraDataButtonContainer.IsVisible = false;
            }
        }

        private async void Close_Clicked(object sender, EventArgs eventArgs)
        {
            // Always pops from the Shell's modal stack; the button is hidden on non-modal pages.
            await Shell.Current.Navigation.PopModalAsync();
        }

        private async void ExtraDataButton_Clicked(object sender, System.EventArgs e)
        {
            // A modal page dismisses itself first, and only then passes the stored type and value
            // to the platform's event manager.
            if (IsModalPage)
            {
                await Shell.Current.Navigation.PopModalAsync();
            }

            DependencyService.Get<INotificationEventManager>().ReceiveNotificationWithExtraData(ExtraDataType, Data);
        }
    }
}
