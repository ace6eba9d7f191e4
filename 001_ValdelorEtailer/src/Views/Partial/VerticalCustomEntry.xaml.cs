/*
 * A labelled text-entry control: a StackLayout whose XAML holds an entry (EntryTextView) inside a
 * bordered view (EntryTextViewBorder), with bindable properties for text, title, mask,
 * placeholder, password mode, keyboard and length limits. What the user types reaches Text through
 * EntryPropertyChanged, and the Text setter can strip characters that are not letters. TextChanged
 * applies the same filtering to the entry itself and keeps the red border in step for required
 * fields. Each internal validation method first runs NullOrEmptyValidatetion and then a format or
 * length check. On failure it shows a toast and the red, focused border; on success it clears the
 * border.
 */
using Valdelor.Etailer.Helpers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerticalCustomEntry : StackLayout
    {
        /// <summary>
        /// Two-way with an empty-string default. A binding that writes TextProperty goes through
        /// SetValue directly, so it skips the null check and letter filtering in the Text CLR
        /// setter.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(VerticalCustomEntry), defaultValue: string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(VerticalCustomEntry), defaultValue: null, BindingMode.TwoWay);

        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(TextMask), typeof(string), typeof(VerticalCustomEntry), defaultValue: null, BindingMode.TwoWay);

        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(VerticalCustomEntry), defaultValue: false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(VerticalCustomEntry), defaultValue: true, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(VerticalCustomEntry), defaultValue: null, BindingMode.TwoWay);

        public static readonly BindableProperty PasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(VerticalCustomEntry), defaultValue: false, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to null, so no keyboard is chosen here unless KeyboardType is set.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(KeyboardType), typeof(Keyboard), typeof(VerticalCustomEntry), defaultValue: null, BindingMode.TwoWay);

        /// <summary>
        /// Both length limits default to 9999. Unless MinLength is set, MinLengthValidation rejects
        /// any non-empty text shorter than 9999 characters.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(VerticalCustomEntry), defaultValue: 9999, BindingMode.TwoWay);

        public static readonly BindableProperty MinLengthProperty = BindableProperty.Create(nameof(MinLength), typeof(int), typeof(VerticalCustomEntry), defaultValue: 9999, BindingMode.TwoWay);

        public static readonly BindableProperty AllowOnlyAlfabeticCharactersProperty = BindableProperty.Create(nameof(AllowOnlyAlfabeticCharacters), typeof(bool), typeof(VerticalCustomEntry), defaultValue: false, BindingMode.TwoWay);

        public VerticalCustomEntry()
        {
            InitializeComponent();

            // Uses the control itself as its binding context, so bindings in its XAML resolve
            // against the properties declared here.
            BindingContext = this;
        }

        #region Events
        //Password Controls
        private async void ShowPasswordClicked_Current(object sender, EventArgs e)
        {
            // The text is read before the toggle because the cursor is later placed after its last
            // character.
            string cursorpos = EntryTextView.Text;
            // The hidden-eye icon and IsPassword both take the visible-eye icon's current state,
            // and then the visible-eye icon flips. Starting from visible=true, the result is
            // masked text, hidden-eye shown and visible-eye hidden. The next tap reverses all
            // three.
            invisibleeyeCurrent.IsVisible = visibleeyeCurrent.IsVisible; ;
            EntryTextView.IsPassword = visibleeyeCurrent.IsVisible;
            EntryTextView.CursorPosition = cursorpos.Count();
            visibleeyeCurrent.IsVisible = !visibleeyeCurrent.IsVisible;
        }
        #endregion

        public string Text
        {
            get => (string)GetValue(TextProperty);
            // A null value is ignored, so this setter never stores null.
            set
            {
                if (value != null)
                {
                    if (AllowOnlyAlfabeticCharacters)
                    {
                        string tempString = string.Empty;

                        // Rebuilds the string one character at a time and drops each appended
                        // character that makes the string fail the letter-or-whitespace test.
                        // Every kept prefix already passes, so the net effect is removing each
                        // offending character: "ab1 c!" becomes "ab c".
                        foreach (var character in value)
                        {
                            tempString += character;
                            if (!string.IsNullOrEmpty(tempString))
                            {
                                if (!tempString.All(chr => char.IsLetter(chr) || char.IsWhiteSpace(chr)))
                                {
                                    tempString = tempString.Remove(tempString.Length - 1);
                                }
                            }
                        }
                        value = tempString;
                    }

                    SetValue(TextProperty, value);

                    // Raises PropertyChanged for Text, since the caller member name fills the
                    // property name.
                    OnPropertyChanged();
                }
            }
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set
            {
                if (value != null)
                {
                    SetValue(TitleProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Contains no await and completes synchronously. A field that is not required always
        /// passes and has its border cleared.
        /// </summary>
        internal async System.Threading.Tasks.Task<bool> NullOrEmptyValidatetion()
        {
            if (IsRequired)
            {
                // IsNullOrWhiteSpace already covers null and empty, so a value of only spaces also
                // counts as missing.
                if (string.IsNullOrEmpty(Text) || string.IsNullOrWhiteSpace(Text))
                {
                    // The message is the field's Title followed by the localized "IsRequired"
                    // text, shown for 2 (the last argument).
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + " " + LocalizationHelper.GetString("IsRequired"), ToastNotificationType.Error, 2);
                    ShowErrorFrame();
                    return false;
                }
            }
            HideErrorFrame();
            return true;
        }

        internal async System.Threading.Tasks.Task<bool> EmailValidation()
        {
            // Any failure in the required check is returned as-is; the toast and red border were
            // already applied there.
            if (await NullOrEmptyValidatetion())
            {
                // Empty text passes here, so an optional empty field is accepted without the email
                // format check.
                if (!string.IsNullOrEmpty(Text) && !Utils.isEmailAddress(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2);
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

        internal async System.Threading.Tasks.Task<bool> NumericValidation()
        {
            if (await NullOrEmptyValidatetion())
            {
                // Unlike EmailValidation, there is no empty-text skip, so an optional empty field
                // is judged by Utils.isNumericString alone.
                if (!Utils.isNumericString(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2);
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

        internal async System.Threading.Tasks.Task<bool> LetterValidation()
        {
            if (await NullOrEmptyValidatetion())
            {
                // Same pattern as NumericValidation, using Utils.isLetterString for the format
                // test.
                if (!Utils.isLetterString(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2);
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

        public string TextMask
        {
            get => (string)GetValue(MaskProperty);
            // A null mask is ignored, so the previous mask stays in place.
            set
            {
                if (value != null)
                {
                    SetValue(MaskProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public bool IsRequired
        {
            get => (bool)GetValue(RequiredProperty);
            set
            {
                SetValue(RequiredProperty, value);
                OnPropertyChanged();
            }
        }

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set
            {
                SetValue(ShowHeaderProperty, value);
                OnPropertyChanged();
            }
        }

        public string PlaceHolder
        {
            get => (string)GetValue(PlaceHolderProperty);
            set
            {
                if (value != null)
                {
                    SetValue(PlaceHolderProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public bool IsPassword
        {
            get => (bool)GetValue(PasswordProperty);
            set
            {
                SetValue(PasswordProperty, value);
                OnPropertyChanged();
            }
        }

        public Keyboard KeyboardType
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set
            {
                SetValue(KeyboardProperty, value);
                OnPropertyChanged();
            }
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set
            {
                SetValue(MaxLengthProperty, value);
                OnPropertyChanged();
            }
        }

        public int MinLength
        {
            get => (int)GetValue(MinLengthProperty);
            set
            {
                SetValue(MinLengthProperty, value);
                OnPropertyChanged();
            }
        }

        public bool AllowOnlyAlfabeticCharacters
        {
            get => (bool)GetValue(AllowOnlyAlfabeticCharactersProperty);
            set
            {
                SetValue(AllowOnlyAlfabeticCharactersProperty, value);
                OnPropertyChanged();
            }
        }

        internal async System.Threading.Tasks.Task<bool> MinLengthValidation()
        {
            // For a required field, reaching this branch means Text is non-blank, so its length
            // can be compared directly.
            if (await NullOrEmptyValidatetion())
            {
                if (IsRequired)
                {
                    // Example: with MinLength 5 and Text "abc", 3 < 5 fails, and the toast shows
                    // the "MinLengthWarning" format filled with 5.
                    if (Text.Length < MinLength)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + " " + string.Format(LocalizationHelper.GetString("MinLengthWarning"), MinLength), ToastNotificationType.Error, 2);
                        ShowErrorFrame();
                        return false;
                    }
                }
                else
                {
                    // An optional empty field passes here and returns before HideErrorFrame, so
                    // any earlier red border stays.
                    if (Text.Length == 0)
                    {
                        return true;
                    }

                    if (Text.Length < MinLength)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + " " + string.Format(LocalizationHelper.GetString("MinLengthWarning"), MinLength), ToastNotificationType.Error, 2);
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
        /// Handles the inner entry's text changes. The sender must be a BorderlessEntry, or the
        /// cast throws.
        /// </summary>
        void TextChanged(object sender, TextChangedEventArgs e)
        {
            if (AllowOnlyAlfabeticCharacters)
            {
                Renderers.BorderlessEntry entry = (Renderers.BorderlessEntry)sender;

                string tempString = string.Empty;

                // Uses the same per-character filter as the Text setter, applied straight to the
                // entry's text.
                foreach (var character in entry.Text)
                {
                    tempString += character;
                    if (!string.IsNullOrEmpty(tempString))
                    {
                        if (!tempString.All(chr => char.IsLetter(chr) || char.IsWhiteSpace(chr)))
                        {
                            tempString = tempString.Remove(tempString.Length - 1);
                        }
                    }
                }

                // Writing entry.Text raises TextChanged again. The second pass finds nothing left
                // to remove, so the recursion stops after one extra call.
                entry.Text = tempString;
            }

            // Only required fields get live border feedback while typing; optional fields change
            // the border only through the validation methods.
            if (IsRequired)
            {
                ShowEmptyError();
            }
        }

        void ShowEmptyError()
        {
            // Reads the entry's own text rather than Text, so the border reflects what is on
            // screen even before EntryPropertyChanged has synced it.
            if (string.IsNullOrEmpty(EntryTextView.Text) || string.IsNullOrWhiteSpace(EntryTextView.Text))
            {
                ShowErrorFrame();
            }
            else
            {
                HideErrorFrame();
            }
        }
        /// <summary>
        /// Besides turning the border red, moves focus to the entry, so after a failed validation
        /// the user lands in this field.
        /// </summary>
        void ShowErrorFrame()
        {
            EntryTextViewBorder.BorderColor = Color.Red;

            EntryTextView.Focus();
        }

        public void FocusForEnrtry()
        {
            EntryTextView.Focus();
        }

        void HideErrorFrame()
        {
            // Transparent, not removed, so the border keeps its layout space when the error
            // clears.
            EntryTextViewBorder.BorderColor = Color.Transparent;
        }

        /// <summary>
        /// Copies the entry's text into Text through the CLR setter. This sync is what applies the
        /// null check and the letter filter to typed input.
        /// </summary>
        void EntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                Text = ((Entry)sender).Text;
            }
        }
    }
}
