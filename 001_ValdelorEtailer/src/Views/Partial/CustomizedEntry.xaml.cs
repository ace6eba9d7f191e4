/*
 * A Xamarin.Forms grid control that wraps a text entry in one of two XAML layouts, an outlined one
 * and a vertical one. After InitializeComponent it keeps whichever layout is visible, discards the
 * other and records the choice in etype. Bindable properties expose text, title, placeholder,
 * mask, keyboard, length and password settings, and the control is its own binding context so the
 * XAML binds straight to them. Every validation method starts from NullOrEmptyValidatetion and
 * then adds a format or length check. On failure it shows a localized toast, turns the active
 * border red and focuses it; on success it restores BorderColor. The TextChanged and
 * EntryPropertyChanged handlers filter or copy text coming from the inner entry.
 */
using Valdelor.Etailer.Converters;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomizedEntry : Grid
    {
        public CustomizedEntry()
        {
            // The converter must be in application resources before InitializeComponent parses the
            // XAML. The ContainsKey check stops Add from throwing on a duplicate key when a second
            // instance of this control is built.
            if (!Application.Current.Resources.ContainsKey("EntryConverter"))
            {
                CustomEntryConverter converter = new CustomEntryConverter() { TypeEnumValue = Services.Constants.EntryTypeEnum.Vertical };
                Application.Current.Resources.Add("EntryConverter", converter);
            }

            InitializeComponent();
            // Points the XAML bindings at this control's own bindable properties rather than at an
            // inherited page context.
            BindingContext = this;
            // If both views are visible, neither is removed and etype keeps its default of
            // Outlined. If both are hidden, the first branch wins and the mode is Vertical.
            if (!OutlinedEntryView.IsVisible)
            {
                CustomEntryHousingGrid.Children.Remove(OutlinedEntryView);
                etype = EType.Vertical;
            }
            else if (!VerticalEntryView.IsVisible)
            {
                CustomEntryHousingGrid.Children.Remove(VerticalEntryView);
                etype = EType.Outlined;
            }
        }
        /// <summary>
        /// Selects which pair of named inner controls the focus and error-border methods act on.
        /// </summary>
        private enum EType
        {
            Outlined,
            Vertical
        }

        /// <summary>
        /// Starts as Outlined, the first enum member, until the constructor decides otherwise.
        /// </summary>
        private EType etype;
        /// <summary>
        /// Holds the normal border color, which HideErrorFrame copies onto the active border to
        /// clear an error.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomizedEntry), null, BindingMode.TwoWay);

        public Color BorderColor
        {
            get
            {
                return (Color)GetValue(BorderColorProperty);
            }
            set
            {
                SetValue(BorderColorProperty, value);
                OnPropertyChanged("BorderColor");
            }
        }
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(CustomizedEntry), string.Empty, BindingMode.TwoWay);
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                // A null assignment is ignored and the previous text is kept, so Text starts as an
                // empty string and never becomes null through this setter.
                if (value != null)
                {
                    SetValue(TextProperty, value);
                    OnPropertyChanged("Text");
                }
            }
        }
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(CustomizedEntry), null, BindingMode.TwoWay);
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                if (value != null)
                {
                    SetValue(TitleProperty, value);
                    OnPropertyChanged("Title");
                }
            }
        }
        /// <summary>
        /// Fails only when IsRequired is set and Text is null, empty or whitespace; in that case it
        /// toasts "Title IsRequired" and marks the border. Otherwise it clears the error border and
        /// returns true. It awaits nothing, so it completes synchronously.
        /// </summary>
        internal async Task<bool> NullOrEmptyValidatetion()
        {
            if (IsRequired)
            {
                if (string.IsNullOrEmpty(Text) || string.IsNullOrWhiteSpace(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + " " + LocalizationHelper.GetString("IsRequired"), ToastNotificationType.Error, 2, null, true);
                    ShowErrorFrame();
                    return false;
                }
            }
            HideErrorFrame();
            return true;
        }
        internal async Task<bool> EmailValidation()
        {
            // A required-but-empty field fails here first, so the format toast is never shown for
            // it.
            if (await NullOrEmptyValidatetion() == true)
            {
                // When the field is optional and empty, the format check is skipped.
                if (!string.IsNullOrEmpty(Text) && !Utils.isEmailAddress(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2, null, true);
                    ShowErrorFrame();
                    return false;
                }
            }
            else
            {
                return false;
            }
            HideErrorFrame();
            return true;
        }
        internal async Task<bool> NumericValidation()
        {
            // Unlike EmailValidation, the numeric check still runs when an optional field is
            // empty, so the outcome then depends on what Utils.isNumericString returns for that
            // text.
            if (await NullOrEmptyValidatetion() == true)
            {
                if (!Utils.isNumericString(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2, null, true);
                    ShowErrorFrame();
                    return false;
                }
            }
            else
            {
                return false;
            }
            HideErrorFrame();
            return true;
        }
        internal async Task<bool> LetterValidation()
        {
            if (await NullOrEmptyValidatetion() == true)
            {
                // As with the numeric check, an optional empty field is still passed to
                // Utils.isLetterString rather than accepted outright.
                if (!Utils.isLetterString(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2, null, true);
                    ShowErrorFrame();
                    return false;
                }
            }
            else
            {
                return false;
            }
            HideErrorFrame();
            return true;
        }
        /// <summary>
        /// Registered under the name "TextMask", which matches the CLR property below rather than
        /// the field name.
        /// </summary>
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create("TextMask", typeof(string), typeof(CustomizedEntry), null, BindingMode.TwoWay);
        public string TextMask
        {
            get
            {
                return (string)GetValue(MaskProperty);
            }
            set
            {
                if (value != null)
                {
                    SetValue(MaskProperty, value);
                    OnPropertyChanged("TextMask");
                }
            }
        }
        public static readonly BindableProperty RequiredProperty =
            BindableProperty.Create("IsRequired", typeof(bool), typeof(CustomizedEntry), false, BindingMode.TwoWay);
        public bool IsRequired
        {
            get
            {
                return (bool)GetValue(RequiredProperty);
            }
            set
            {
                SetValue(RequiredProperty, value);
                OnPropertyChanged("IsRequired");
            }
        }
        public static readonly BindableProperty ShowHeaderProperty =
            BindableProperty.Create("ShowHeader", typeof(bool), typeof(CustomizedEntry), true, BindingMode.TwoWay);
        public bool ShowHeader
        {
            get
            {
                return (bool)GetValue(ShowHeaderProperty);
            }
            set
            {
                SetValue(ShowHeaderProperty, value);
                OnPropertyChanged("ShowHeader");
            }
        }
        public static readonly BindableProperty PlaceHolderProperty =
            BindableProperty.Create("PlaceHolder", typeof(string), typeof(CustomizedEntry), null, BindingMode.TwoWay);
        public string PlaceHolder
        {
            get
            {
                return (string)GetValue(PlaceHolderProperty);
            }
            set
            {
                if (value != null)
                {
                    SetValue(PlaceHolderProperty, value);
                    OnPropertyChanged("PlaceHolder");
                }
            }
        }
        public static readonly BindableProperty PasswordProperty =
            BindableProperty.Create("IsPassword", typeof(bool), typeof(CustomizedEntry), false, BindingMode.TwoWay);
        public bool IsPassword
        {
            get
            {
                return (bool)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
                OnPropertyChanged("IsPassword");
            }
        }

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create("KeyboardType", typeof(Keyboard), typeof(CustomizedEntry), null, BindingMode.TwoWay);
        public Keyboard KeyboardType
        {
            get
            {
                return (Keyboard)GetValue(KeyboardProperty);
            }
            set
            {
                SetValue(KeyboardProperty, value);
                OnPropertyChanged("KeyboardType");
            }
        }
        /// <summary>
        /// Defaults to 9999 when the consumer sets nothing.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create("MaxLength", typeof(int), typeof(CustomizedEntry), 9999, BindingMode.TwoWay);
        public int MaxLength
        {
            get
            {
                return (int)GetValue(MaxLengthProperty);
            }
            set
            {
                SetValue(MaxLengthProperty, value);
                OnPropertyChanged("MaxLength");
            }
        }
        /// <summary>
        /// Also defaults to 9999. Unless MinLength is set, any non-empty text shorter than 9999
        /// characters fails MinLengthValidation.
        /// </summary>
        public static readonly BindableProperty MinLengthProperty =
            BindableProperty.Create("MinLength", typeof(int), typeof(CustomizedEntry), 9999, BindingMode.TwoWay);
        public int MinLength
        {
            get
            {
                return (int)GetValue(MinLengthProperty);
            }
            set
            {
                SetValue(MinLengthProperty, value);
                OnPropertyChanged("MinLength");
            }
        }
        public static readonly BindableProperty AllowOnlyAlfabeticCharactersProperty =
            BindableProperty.Create("AllowOnlyAlfabeticCharacters", typeof(bool), typeof(CustomizedEntry), false, BindingMode.TwoWay);
        public bool AllowOnlyAlfabeticCharacters
        {
            get
            {
                return (bool)GetValue(AllowOnlyAlfabeticCharactersProperty);
            }
            set
            {
                SetValue(AllowOnlyAlfabeticCharactersProperty, value);
                OnPropertyChanged("AllowOnlyAlfabeticCharacters");
            }
        }
        /// <summary>
        /// Example with MinLength 5: "abc" has length 3, which is under 5, so it toasts the
        /// formatted MinLengthWarning and returns false; "abcde" passes. An optional field that is
        /// empty returns true early, and the error border is already cleared by the base check.
        /// </summary>
        internal async Task<bool> MinLengthValidation()
        {
            if (await NullOrEmptyValidatetion() == true)
            {
                if (IsRequired == true)
                {
                    // Text cannot be null or blank here, because the base check has already
                    // rejected that for required fields.
                    if (Text.Length < MinLength)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + " " + string.Format(LocalizationHelper.GetString("MinLengthWarning"), MinLength), ToastNotificationType.Error, 2, null, true);
                        ShowErrorFrame();
                        return false;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Text))
                    {
                        return true;
                    }
                    else
                    if (Text.Length < MinLength)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + " " + string.Format(LocalizationHelper.GetString("MinLengthWarning"), MinLength), ToastNotificationType.Error, 2, null, true);
                        ShowErrorFrame();
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
            HideErrorFrame();
            return true;
        }

        /// <summary>
        /// Wired to the inner BorderlessEntry; the cast throws if the sender is any other type.
        /// </summary>
        void TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.AllowOnlyAlfabeticCharacters)
            {
                var entry = ((Renderers.BorderlessEntry)sender);

                // Strips every non-letter, so "ab1c" becomes "abc". Assigning entry.Text raises
                // TextChanged again, and that second pass finds only letters and stops.
                if (!string.IsNullOrEmpty(entry.Text))
                    if (!(entry.Text.All(chr => char.IsLetter(chr))))
                    {
                        string lastText = new string(entry.Text.Where(chr => char.IsLetter(chr)).ToArray());
                        entry.Text = lastText;
                    }
            }

            // Gives live feedback on required fields, turning the border red or back to normal on
            // each keystroke.
            if (IsRequired == true)
            {
                ShowEmptyError();
            }
        }
        /// <summary>
        /// Reads the inner entry's text directly rather than the bindable Text, and acts on
        /// whichever layout etype selects.
        /// </summary>
        void ShowEmptyError()
        {
            if (etype == EType.Vertical)
            {
                if (string.IsNullOrEmpty(EntryTextView.Text) || string.IsNullOrWhiteSpace(EntryTextView.Text))
                {
                    ShowErrorFrame();
                    return;
                }
                HideErrorFrame();
                return;
            }
            if (string.IsNullOrEmpty(EntryTextViewO.Text) || string.IsNullOrWhiteSpace(EntryTextViewO.Text))
            {
                ShowErrorFrame();
                return;
            }
            HideErrorFrame();
        }
        /// <summary>
        /// Also moves focus to the failing entry. When several fields are validated in turn, focus
        /// ends on the last one that failed.
        /// </summary>
        void ShowErrorFrame()
        {
            if (etype == EType.Vertical)
            {
                EntryTextViewBorder.BorderColor = Color.Red;
                EntryTextView.Focus();
                return;
            }
            EntryTextViewBorderO.BorderColor = Color.Red;
            EntryTextViewO.Focus();
        }
        /// <summary>
        /// Lets outside code focus whichever inner entry is active without knowing which layout was
        /// kept.
        /// </summary>
        public void FocusForEnrtry()
        {
            if (etype == EType.Vertical)
            {
                EntryTextView.Focus();
                return;
            }
            EntryTextViewO.Focus();
        }
        /// <summary>
        /// Restores whatever BorderColor currently holds, so changing BorderColor while an error is
        /// shown has no visible effect until this runs.
        /// </summary>
        void HideErrorFrame()
        {
            if (etype == EType.Vertical)
            {
                EntryTextViewBorder.BorderColor = this.BorderColor;
                return;
            }
            EntryTextViewBorderO.BorderColor = this.BorderColor;
        }

        /// <summary>
        /// Pushes the inner entry's text into the bindable Text on every change. Because the Text
        /// setter ignores null, a null from the entry is not propagated.
        /// </summary>
        void EntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName)
                this.Text = ((Entry)sender).Text;
        }
    }
}
