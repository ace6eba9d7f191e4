/*
 * Builds a modal pop-up page whose header, one body area and up to three buttons are set from
 * constructor arguments and from bindable properties. Each bindable property's change callback
 * copies the new value straight onto a named control from the XAML layout, so most of the page's
 * state lives in the bindable store rather than in fields. The string setters skip null or empty
 * values and, when they do store a value, also turn on the matching area's visibility; this is how
 * the chosen popup type decides what appears. A button click first raises the caller's handler and
 * then pops the modal page, unless closing was turned off, in which case the back button is
 * blocked too.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPopUp : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and read later by the web view property and the positive
        /// button handler. It must be assigned before any content setter runs, because those
        /// setters branch on it.
        /// </summary>
        PopupTypeEnum selectedPopupType;
        /// <summary>
        /// Stored for reference only; the header icon and color are applied once, in the
        /// constructor's second switch.
        /// </summary>
        HeaderType selectedHeaderType;
        /// <summary>
        /// When false, the button handlers still raise their events but the page is never popped,
        /// and the back button press is swallowed. The constructor argument defaults this to true.
        /// </summary>
        bool willClose;

        /// <summary>
        /// Selects which body area the constructor fills. WebViewHTML and WebViewWP share one
        /// public property but store its value in different bindable properties with different
        /// meanings.
        /// </summary>
        public enum PopupTypeEnum
        {
            Editor,
            Image,
            WebViewHTML,
            WebViewWP,
            Basic,
            Animation
        }
        /// <summary>
        /// Selects the header icon file and header background color applied in the constructor.
        /// </summary>
        public enum HeaderType
        {
            Information,
            Warning,
            Error,
            Success

        }
        #region Bindable 
        /// <summary>
        /// The callback assigns the string to the icon's Source, relying on the library's implicit
        /// string-to-ImageSource conversion. The default is null, so no icon appears until the
        /// constructor's header switch sets one.
        /// </summary>
        public static BindableProperty HeaderIconSourceProperty
            = BindableProperty.Create(nameof(HeaderIconSource), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).titleIcon.Source = (string)newVal;

            });

        /// <summary>
        /// Pushes the text straight into the title label. Visibility is handled separately by the
        /// TitleAreaText setter, not by this callback.
        /// </summary>
        public static BindableProperty TitleAreaTextProperty
            = BindableProperty.Create(nameof(TitleAreaText), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).titleArea.Text = (string)newVal;

            });

        public static BindableProperty TitleAreaTextColorProperty
            = BindableProperty.Create(nameof(TitleAreaTextColor), typeof(Color), typeof(CustomPopUp), Color.Black, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).titleArea.TextColor = (Color)newVal;

            });


        /// <summary>
        /// Every area's visibility property defaults to false, so each area stays hidden until a
        /// content setter or the caller turns it on.
        /// </summary>
        public static BindableProperty TitleAreaIsVisiblerProperty
            = BindableProperty.Create(nameof(TitleAreaIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).titleArea.IsVisible = (bool)newVal;

            });

        public static BindableProperty DescriptionAreaTextProperty
            = BindableProperty.Create(nameof(DescriptionAreaText), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).descriptionArea.Text = (string)newVal;

            });
        public static BindableProperty DescriptionAreaIsVisiblerProperty
            = BindableProperty.Create(nameof(DescriptionAreaIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).descriptionArea.IsVisible = (bool)newVal;

            });

        /// <summary>
        /// One HtmlWebViewSource per page. The WebViewHTML branch of WebViewAreaHtmlSource changes
        /// its Html and stores this same object, so the bound value always keeps the same
        /// reference.
        /// </summary>
        HtmlWebViewSource htmlSource = new HtmlWebViewSource();


        /// <summary>
        /// Holds an HtmlWebViewSource object and is used only when the popup type is WebViewHTML.
        /// The callback hands the object to the web view unchanged.
        /// </summary>
        public static BindableProperty HTMLWebViewAreaHtmlSourceProperty
            = BindableProperty.Create(nameof(WebViewAreaHtmlSource), typeof(WebViewSource), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).webViewArea.Source = (WebViewSource)newVal;

            });

        /// <summary>
        /// Holds a plain string and is used for every type other than WebViewHTML. The callback
        /// converts the string with WebViewSource's implicit operator, so the string is treated as
        /// a URL to load, not as markup.
        /// </summary>
        public static BindableProperty WPWebViewAreaHtmlSourceProperty
        = BindableProperty.Create(nameof(WebViewAreaHtmlSource), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
        {
            ((CustomPopUp)bindable).webViewArea.Source = (WebViewSource)(string)newVal;

        });

        public static BindableProperty WebViewAreaIsVisiblerProperty
            = BindableProperty.Create(nameof(WebViewAreaIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).webViewArea.IsVisible = (bool)newVal;

            });

        /// <summary>
        /// Assigns the string to the Animation property of the animation control; the value is used
        /// as given.
        /// </summary>
        public static BindableProperty AnimationAreaSourceProperty
            = BindableProperty.Create(nameof(AnimationAreaSource), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).AnimationArea.Animation = (string)newVal;

            });


        public static BindableProperty AnimationAreaIsVisiblerProperty
            = BindableProperty.Create(nameof(AnimationAreaIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).AnimationArea.IsVisible = (bool)newVal;

            });

        /// <summary>
        /// The image area receives the string through the implicit string-to-ImageSource
        /// conversion, the same way as the header icon.
        /// </summary>
        public static BindableProperty ImageAreaSourceProperty
            = BindableProperty.Create(nameof(ImageAreaSource), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).imageArea.Source = (string)newVal;

            });
        public static BindableProperty ImageAreaIsVisiblerProperty
            = BindableProperty.Create(nameof(ImageAreaIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).imageArea.IsVisible = (bool)newVal;

            });

        /// <summary>
        /// The placeholder is not filled in by the constructor, so a caller has to set it after
        /// construction.
        /// </summary>
        public static BindableProperty EditorAreaPlaceHolderProperty
            = BindableProperty.Create(nameof(EditorAreaPlaceHolder), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).editorArea.Placeholder = (string)newVal;

            });
        public static BindableProperty EditorAreaPlaceHolderTextColorProperty
            = BindableProperty.Create(nameof(EditorAreaPlaceHolderTextColor), typeof(Color), typeof(CustomPopUp), Color.Gray, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
             {
                 ((CustomPopUp)bindable).editorArea.PlaceholderColor = (Color)newVal;

             });

        public static BindableProperty EditorAreaIsVisibleProperty
            = BindableProperty.Create(nameof(EditorAreaIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).editorArea.IsVisible = (bool)newVal;

            });

        /// <summary>
        /// Each button's text, color, visibility, background, border color and border width come in
        /// groups of six properties that follow one pattern for the positive, negative and neutral
        /// buttons. Only the text setter turns a button visible.
        /// </summary>
        public static BindableProperty PositiveButtonTextProperty
            = BindableProperty.Create(nameof(PositiveButtonText), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).positiveButton.Text = (string)newVal;

            });

        public static BindableProperty PositiveButtonTextColorProperty
            = BindableProperty.Create(nameof(PositiveButtonTextColor), typeof(Color), typeof(CustomPopUp), Color.Black, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).positiveButton.TextColor = (Color)newVal;

            });

        public static BindableProperty PositiveButtonIsVisibleProperty
                    = BindableProperty.Create(nameof(PositiveButtonIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).positiveButton.IsVisible = (bool)newVal;

                    });

        /// <summary>
        /// Default button colors are a white background, a transparent border and a width of 0, so
        /// buttons look borderless unless the caller sets otherwise.
        /// </summary>
        public static BindableProperty PositiveButtonBackgroundColorProperty
            = BindableProperty.Create(nameof(PositiveButtonBackgroundColor), typeof(Color), typeof(CustomPopUp), Color.White, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).positiveButton.BackgroundColor = (Color)newVal;

            });

        public static BindableProperty PositiveButtonBorderColorProperty
                    = BindableProperty.Create(nameof(PositiveButtonBorderColor), typeof(Color), typeof(CustomPopUp), Color.Transparent, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).positiveButton.BorderColor = (Color)newVal;

                    });
        public static BindableProperty PositiveButtonBorderWidthProperty
                    = BindableProperty.Create(nameof(PositiveButtonBorderWidth), typeof(double), typeof(CustomPopUp), 0.0, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).positiveButton.BorderWidth = (double)newVal;

                    });

        public static BindableProperty NegativeButtonTextProperty
            = BindableProperty.Create(nameof(NegativeButtonText), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).negativeButton.Text = (string)newVal;

            });

        public static BindableProperty NegativeButtonTextColorProperty
            = BindableProperty.Create(nameof(NegativeButtonTextColor), typeof(Color), typeof(CustomPopUp), Color.Black, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).negativeButton.TextColor = (Color)newVal;

            });

        public static BindableProperty NegativeButtonIsVisibleProperty
                    = BindableProperty.Create(nameof(NegativeButtonIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).negativeButton.IsVisible = (bool)newVal;

                    });

        public static BindableProperty NegativeButtonBackgroundColorProperty
            = BindableProperty.Create(nameof(NegativeButtonBackgroundColor), typeof(Color), typeof(CustomPopUp), Color.White, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).negativeButton.BackgroundColor = (Color)newVal;

            });

        public static BindableProperty NegativeButtonBorderColorProperty
                    = BindableProperty.Create(nameof(NegativeButtonBorderColor), typeof(Color), typeof(CustomPopUp), Color.Transparent, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).negativeButton.BorderColor = (Color)newVal;

                    });
        public static BindableProperty NegativeButtonBorderWidthProperty
                    = BindableProperty.Create(nameof(NegativeButtonBorderWidth), typeof(double), typeof(CustomPopUp), 0.0, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).negativeButton.BorderWidth = (double)newVal;

                    });

        public static BindableProperty NeutralButtonTextProperty
            = BindableProperty.Create(nameof(NeutralButtonText), typeof(string), typeof(CustomPopUp), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).neutralButton.Text = (string)newVal;

            });

        public static BindableProperty NeutralButtonTextColorProperty
            = BindableProperty.Create(nameof(NeutralButtonTextColor), typeof(Color), typeof(CustomPopUp), Color.Black, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).neutralButton.TextColor = (Color)newVal;

            });

        public static BindableProperty NeutralButtonIsVisibleProperty
                    = BindableProperty.Create(nameof(NeutralButtonIsVisible), typeof(bool), typeof(CustomPopUp), false, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).neutralButton.IsVisible = (bool)newVal;

                    });

        public static BindableProperty NeutralButtonBackgroundColorProperty
            = BindableProperty.Create(nameof(NeutralButtonBackgroundColor), typeof(Color), typeof(CustomPopUp), Color.White, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                ((CustomPopUp)bindable).neutralButton.BackgroundColor = (Color)newVal;

            });

        public static BindableProperty NeutralButtonBorderColorProperty
                    = BindableProperty.Create(nameof(NeutralButtonBorderColor), typeof(Color), typeof(CustomPopUp), Color.Transparent, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).neutralButton.BorderColor = (Color)newVal;

                    });
        public static BindableProperty NeutralButtonBorderWidthProperty
                    = BindableProperty.Create(nameof(NeutralButtonBorderWidth), typeof(double), typeof(CustomPopUp), 0.0, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).neutralButton.BorderWidth = (double)newVal;

                    });

        /// <summary>
        /// Sets the horizontal placement of the button row. It starts at EndAndExpand, and the
        /// constructor changes it to CenterAndExpand only when all three buttons are visible.
        /// </summary>
        public static BindableProperty ButtonsLayoutProperty
                    = BindableProperty.Create(nameof(ButtonsLayout), typeof(LayoutOptions), typeof(CustomPopUp), LayoutOptions.EndAndExpand, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                    {
                        ((CustomPopUp)bindable).ButtonsLayOut.HorizontalOptions = (LayoutOptions)newVal;

                    });
        #endregion

        #region Constructors
        /// <summary>
        /// Example: Basic, Warning, title "Hi", description null, positiveButtonText "OK". The
        /// title shows, the description stays hidden because null is skipped, the warning icon is
        /// set, only the positive button appears, and the row stays EndAndExpand. The click
        /// handlers are optional; a null one simply raises nothing.
        /// </summary>
        public CustomPopUp(PopupTypeEnum popupType, HeaderType headerType, string title = "", string description = null, string webViewHtmlSource = null, string imageSource = null, string animationSource = null, string positiveButtonText = null, string negativeButtonText = null, string neutralButtonText = null, EventHandler positiveButtonOnClicked = null, EventHandler negativeButtonOnClicked = null, EventHandler neutralButtonOnClicked = null,bool willClose=true)
        {
            // This must run first, because every property-changed callback writes to a control
            // that InitializeComponent creates.
            InitializeComponent();

            // Stored before the switch below, since the WebViewAreaHtmlSource setter reads it to
            // choose which bindable property to fill.
            this.selectedPopupType = popupType;
            this.selectedHeaderType = headerType;
            this.willClose = willClose;


            // Every branch sets the title, and then at most one body area. Passing content for
            // another area has no effect; for example, imageSource is ignored for a Basic popup.
            switch (popupType)
            {
                // The editor area has no content value to set, so its visibility is turned on
                // directly.
                case PopupTypeEnum.Editor:
                    TitleAreaText = title;
                    EditorAreaIsVisible = true;
                    break;
                case PopupTypeEnum.Image:
                    TitleAreaText = title;
                    ImageAreaSource = imageSource;
                    break;
                // Both web view types call the same setter. That setter decides from
                // selectedPopupType whether the string is HTML markup or a URL.
                case PopupTypeEnum.WebViewHTML:
                    TitleAreaText = title;
                    WebViewAreaHtmlSource = webViewHtmlSource;
                    break;
                case PopupTypeEnum.WebViewWP:
                    TitleAreaText = title;
                    WebViewAreaHtmlSource = webViewHtmlSource;
                    break;
                case PopupTypeEnum.Basic:
                    TitleAreaText = title;
                    DescriptionAreaText = description;
                    break;
                case PopupTypeEnum.Animation:
                    TitleAreaText = title;
                    AnimationAreaSource = animationSource;
                    break;
                // Unlisted enum values fall back to the editor layout.
                default:
                    TitleAreaText = title;
                    EditorAreaIsVisible = true;
                    break;
            }

            // Each header type picks an icon file name and a fixed header background color; any
            // other value falls back to the Information style.
            switch (headerType)
            {
                case HeaderType.Information:
                    HeaderIconSource = "infoicon.png";
                    //#004F95
                    grdHeader.BackgroundColor = Color.FromHex("#004F95");
                    break;
                case HeaderType.Warning:
                    HeaderIconSource = "warningicon.png";
                    //#D7A31A
                    grdHeader.BackgroundColor = Color.FromHex("#D7A31A");

                    break;
                case HeaderType.Error:
                    HeaderIconSource = "cancelicon.png";
                    //#942614
                    grdHeader.BackgroundColor = Color.FromHex("#942614");

                    break;
                case HeaderType.Success:
                    HeaderIconSource = "okicon.png";

                    //#00602D 
                    grdHeader.BackgroundColor = Color.FromHex("#00602D");

                    break;
                default:
                    HeaderIconSource = "infoicon.png";
                    //#004F95
                    grdHeader.BackgroundColor = Color.FromHex("#004F95");
                    break;
            }


            // Each caller handler is attached to the public event before the matching button's
            // Clicked is wired, and the text setter then makes the button visible only if the text
            // is non-empty.
            PositiveButtonClickedEvent = positiveButtonOnClicked;
            positiveButton.Clicked += PositiveButton_Clicked;
            PositiveButtonText = positiveButtonText;

            NegativeButtonText = negativeButtonText;

            NegativeButtonClickedEvent = negativeButtonOnClicked;
            negativeButton.Clicked += NegativeButton_Clicked;

            NeutralButtonText = neutralButtonText;

            NeutralButtonClickedEvent = neutralButtonOnClicked;
            neutralButton.Clicked += NeutralButton_Clicked;

            // This reads the visibility flags that the three text setters just above may have
            // turned on, so it has to stay after them. With only one or two buttons, the row keeps
            // its right-aligned default.
            if (PositiveButtonIsVisible && NegativeButtonIsVisible && NeutralButtonIsVisible)
            {
                ButtonsLayout = LayoutOptions.CenterAndExpand;
            }
        }

        /// <summary>
        /// Returning true tells the page that the back press was handled, so the page stays open
        /// while willClose is false.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!willClose)
            {
                //lock back button
                return true;
            }
            return base.OnBackButtonPressed();
        }
        #endregion


        #region Properties
        /// <summary>
        /// Null or empty values are ignored, so the icon cannot be cleared through this setter.
        /// </summary>
        public string HeaderIconSource { get => (string)GetValue(HeaderIconSourceProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(HeaderIconSourceProperty, value); } } }
        /// <summary>
        /// A non-empty title also makes the title label visible. An empty title, such as the
        /// constructor's default "", leaves it hidden.
        /// </summary>
        public string TitleAreaText { get => (string)GetValue(TitleAreaTextProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(TitleAreaTextProperty, value); TitleAreaIsVisible = true; } } }
        public Color TitleAreaTextColor { get => (Color)GetValue(TitleAreaTextColorProperty); set => SetValue(TitleAreaTextColorProperty, value); }
        public bool TitleAreaIsVisible { get => (bool)GetValue(TitleAreaIsVisiblerProperty); set => SetValue(TitleAreaIsVisiblerProperty, value); }
        /// <summary>
        /// Follows the same rule as the title: storing text turns the description on, and null or
        /// empty leaves the earlier value and visibility as they were.
        /// </summary>
        public string DescriptionAreaText { get => (string)GetValue(DescriptionAreaTextProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(DescriptionAreaTextProperty, value); DescriptionAreaIsVisible = true; } } }
        public bool DescriptionAreaIsVisible { get => (bool)GetValue(DescriptionAreaIsVisiblerProperty); set => SetValue(DescriptionAreaIsVisiblerProperty, value); }
        /// <summary>
        /// One public view over two bindable properties, chosen by selectedPopupType. For
        /// WebViewHTML the value is HTML markup; for any other type it is kept as a URL string.
        /// </summary>
        public string WebViewAreaHtmlSource
        {
            get
            {
                if (selectedPopupType == PopupTypeEnum.WebViewHTML)
                {
                    // Returns null when nothing has been set yet, because the stored value is then
                    // null and the as-cast and ?. both pass null through.
                    return (GetValue(HTMLWebViewAreaHtmlSourceProperty) as HtmlWebViewSource)?.Html;
                }
                else
                {
                    // For a non-HTML type this returns the raw string, without any conversion.
                    return (string)GetValue(WPWebViewAreaHtmlSourceProperty);
                }
            }
            set
            {
                // Null or empty input is skipped entirely, so the web view stays hidden.
                if (!string.IsNullOrEmpty(value))
                {
                    if (selectedPopupType == PopupTypeEnum.WebViewHTML)
                    {
                        // Changes the shared htmlSource and stores it again, so the setting
                        // reaches the web view through the bindable property's callback.
                        htmlSource.Html = value;

                        SetValue(HTMLWebViewAreaHtmlSourceProperty, htmlSource);
                        WebViewAreaIsVisible = true;
                    }
                    else
                    {
                        SetValue(WPWebViewAreaHtmlSourceProperty, value);
                        WebViewAreaIsVisible = true;
                    }
                }
            }
        }
        public bool WebViewAreaIsVisible { get => (bool)GetValue(WebViewAreaIsVisiblerProperty); set => SetValue(WebViewAreaIsVisiblerProperty, value); }
        public string AnimationAreaSource { get => (string)GetValue(AnimationAreaSourceProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(AnimationAreaSourceProperty, value); AnimationAreaIsVisible = true; } } }
        public bool AnimationAreaIsVisible { get => (bool)GetValue(AnimationAreaIsVisiblerProperty); set => SetValue(AnimationAreaIsVisiblerProperty, value); }
        public string ImageAreaSource { get => (string)GetValue(ImageAreaSourceProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(ImageAreaSourceProperty, value); ImageAreaIsVisible = true; } } }
        public bool ImageAreaIsVisible { get => (bool)GetValue(ImageAreaIsVisiblerProperty); set => SetValue(ImageAreaIsVisiblerProperty, value); }
        /// <summary>
        /// Read straight from the control, not from a bindable property, so it reflects what the
        /// user has typed.
        /// </summary>
        public string EditorAreaText => editorArea.Text;
        public bool EditorAreaIsFocused => editorArea.IsFocused;
        public string EditorAreaPlaceHolder { get => (string)GetValue(EditorAreaPlaceHolderProperty); set => SetValue(EditorAreaPlaceHolderProperty, value); }
        public Color EditorAreaPlaceHolderTextColor { get => (Color)GetValue(EditorAreaPlaceHolderTextColorProperty); set => SetValue(EditorAreaPlaceHolderTextColorProperty, value); }
        public bool EditorAreaIsVisible { get => (bool)GetValue(EditorAreaIsVisibleProperty); set => SetValue(EditorAreaIsVisibleProperty, value); }
        public event EventHandler<TextChangedEventArgs> OnEditorAreaTextChanged;
        /// <summary>
        /// Forwards the editor's TextChanged sender and arguments to subscribers of
        /// OnEditorAreaTextChanged; nothing happens if there are none.
        /// </summary>
        private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            OnEditorAreaTextChanged?.Invoke(sender, e);
        }
        /// <summary>
        /// Setting non-empty text is the only place the positive button becomes visible, apart from
        /// setting PositiveButtonIsVisible directly.
        /// </summary>
        public string PositiveButtonText { get => (string)GetValue(PositiveButtonTextProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(PositiveButtonTextProperty, value); PositiveButtonIsVisible = true; } } }
        public Color PositiveButtonTextColor { get => (Color)GetValue(PositiveButtonTextColorProperty); set => SetValue(PositiveButtonTextColorProperty, value); }
        public bool PositiveButtonIsVisible { get => (bool)GetValue(PositiveButtonIsVisibleProperty); set => SetValue(PositiveButtonIsVisibleProperty, value); }
        public Color PositiveButtonBackgroundColor { get => (Color)GetValue(PositiveButtonBackgroundColorProperty); set => SetValue(PositiveButtonBackgroundColorProperty, value); }
        public Color PositiveButtonBorderColor { get => (Color)GetValue(PositiveButtonBorderColorProperty); set => SetValue(PositiveButtonBorderColorProperty, value); }
        public double PositiveButtonBorderWidth { get => (double)GetValue(PositiveButtonBorderWidthProperty); set => SetValue(PositiveButtonBorderWidthProperty, value); }
        public event EventHandler PositiveButtonClickedEvent;
        /// <summary>
        /// The caller's handler runs first and the page closes after it, so the handler can still
        /// read EditorAreaText before the pop.
        /// </summary>
        private void PositiveButton_Clicked(object sender, EventArgs e)
        {
            PositiveButtonClickedEvent?.Invoke(sender, e);
            if (selectedPopupType == PopupTypeEnum.Editor)
            {
                // Only Editor popups broadcast the typed text. It goes out under the message name
                // "editorInput" with sender type ContentPage, so subscribers must register with
                // the generic pair ContentPage and string to receive it.
                MessagingCenter.Send<ContentPage, string>(this, "editorInput", EditorAreaText);
            }
            ClosePopUp();
        }
        public string NegativeButtonText { get => (string)GetValue(NegativeButtonTextProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(NegativeButtonTextProperty, value); NegativeButtonIsVisible = true; } } }
        public Color NegativeButtonTextColor { get => (Color)GetValue(NegativeButtonTextColorProperty); set => SetValue(NegativeButtonTextColorProperty, value); }
        public bool NegativeButtonIsVisible { get => (bool)GetValue(NegativeButtonIsVisibleProperty); set => SetValue(NegativeButtonIsVisibleProperty, value); }
        public Color NegativeButtonBackgroundColor { get => (Color)GetValue(NegativeButtonBackgroundColorProperty); set => SetValue(NegativeButtonBackgroundColorProperty, value); }
        public Color NegativeButtonBorderColor { get => (Color)GetValue(NegativeButtonBorderColorProperty); set => SetValue(NegativeButtonBorderColorProperty, value); }
        public double NegativeButtonBorderWidth { get => (double)GetValue(NegativeButtonBorderWidthProperty); set => SetValue(NegativeButtonBorderWidthProperty, value); }
        public event EventHandler NegativeButtonClickedEvent;
        /// <summary>
        /// Raises the caller's handler and then closes. Nothing is sent through MessagingCenter for
        /// this button, even for Editor popups.
        /// </summary>
        private void NegativeButton_Clicked(object sender, EventArgs e)
        {
            NegativeButtonClickedEvent?.Invoke(sender, e);
            ClosePopUp();
        }
        public string NeutralButtonText { get => (string)GetValue(NeutralButtonTextProperty); set { if (!string.IsNullOrEmpty(value)) { SetValue(NeutralButtonTextProperty, value); NeutralButtonIsVisible = true; } } }
        public Color NeutralButtonTextColor { get => (Color)GetValue(NeutralButtonTextColorProperty); set => SetValue(NeutralButtonTextColorProperty, value); }
        public bool NeutralButtonIsVisible { get => (bool)GetValue(NeutralButtonIsVisibleProperty); set => SetValue(NeutralButtonIsVisibleProperty, value); }
        public Color NeutralButtonBackgroundColor { get => (Color)GetValue(NeutralButtonBackgroundColorProperty); set => SetValue(NeutralButtonBackgroundColorProperty, value); }
        public Color NeutralButtonBorderColor { get => (Color)GetValue(NeutralButtonBorderColorProperty); set => SetValue(NeutralButtonBorderColorProperty, value); }
        public double NeutralButtonBorderWidth { get => (double)GetValue(NeutralButtonBorderWidthProperty); set => SetValue(NeutralButtonBorderWidthProperty, value); }
        public event EventHandler NeutralButtonClickedEvent;
        /// <summary>
        /// Behaves the same as the negative button: raise the handler, then close.
        /// </summary>
        private void NeutralButton_Clicked(object sender, EventArgs e)
        {
            NeutralButtonClickedEvent?.Invoke(sender, e);
            ClosePopUp();
        }
        /// <summary>
        /// It is async void, so click handlers call it without awaiting it and return before the
        /// pop finishes. When willClose is false it does nothing, and the buttons keep raising
        /// their events on every click.
        /// </summary>
        private async void ClosePopUp()
        {
            if (willClose)
            {
                // Handlers are detached before the pop starts. From then on the buttons no
                // longer raise the caller's events.
                positiveButton.Clicked -= PositiveButton_Clicked;
                negativeButton.Clicked -= NegativeButton_Clicked;
                neutralButton.Clicked -= NeutralButton_Clicked;

                // When a Shell is in use, the pop goes through its navigation; otherwise it uses
                // the main page's modal stack. Either way, it pops the top modal page of that
                // stack.
                if (Shell.Current != null)
                {
                    await Shell.Current.Navigation.PopModalAsync();
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
        }
        /// <summary>
        /// The setter's change callback applies the value to the ButtonsLayOut control's
        /// HorizontalOptions.
        /// </summary>
        public LayoutOptions ButtonsLayout { get => (LayoutOptions)GetValue(ButtonsLayoutProperty); set => SetValue(ButtonsLayoutProperty, value); }
        #endregion
    }
}
