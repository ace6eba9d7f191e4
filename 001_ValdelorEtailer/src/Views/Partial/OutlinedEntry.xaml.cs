/*
 * An outlined text-entry control built on a Grid. It exposes bindable settings for the field and
 * async checks that a form can await before submitting. The constructor makes the control its own
 * BindingContext, so bindings declared in its XAML resolve against these properties. Edits to the
 * inner entry reach Text through EntryPropertyChanged, and TextChanged filters letters and updates
 * the required-field border live. Each format check first runs NullOrEmptyValidatetion, then its
 * own test. On failure a check shows a toast and calls ShowErrorFrame. On success it calls
 * HideErrorFrame, so the inner border's color is the state the checks share.
 */
using Valdelor.Etailer.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutlinedEntry : Grid
    {
        /// <summary>
        /// Normal outline color, blue by default. HideErrorFrame copies it onto the inner border;
        /// the red error state is set on that border directly, never through this property.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(OutlinedEntry), Color.Blue, BindingMode.TwoWay);

        public Color BorderColor
        {
            get { return (Color)base.GetValue(OutlinedEntry.BorderColorProperty); }
            set
            {
                base.SetValue(OutlinedEntry.BorderColorProperty, value);
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(OutlinedEntry), string.Empty, BindingMode.TwoWay);

        public string Text
        {
            get { return (string)base.GetValue(OutlinedEntry.TextProperty); }
            set
            {
                // Null assignments through this setter are dropped, so the previous text stays;
                // bindings write TextProperty directly and do not pass through this guard.
                if (value != null)
                {
                    base.SetValue(OutlinedEntry.TextProperty, value);
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(OutlinedEntry), null, BindingMode.TwoWay);

        public string Title
        {
            get { return (string)base.GetValue(OutlinedEntry.TitleProperty); }
            set
            {
                if (value != null)
                {
                    base.SetValue(OutlinedEntry.TitleProperty, value);
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
        /// <summary>
        /// Passes at once and restores the border when IsRequired is false. When required, it fails
        /// on null, empty or whitespace-only text (for example "   "), showing a two-second toast
        /// of Title plus the localized "IsRequired" text. It awaits nothing, so the returned task
        /// is already complete.
        /// </summary>
        internal async Task<bool> NullOrEmptyValidatetion()
        {
            if (IsRequired)
            {
                if (string.IsNullOrEmpty(Text) || string.IsNullOrWhiteSpace(Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + " " + LocalizationHelper.GetString("IsRequired"), ToastNotificationType.Error, 2);
                    ShowErrorFrame();
                    return false;
                }
            }
            HideErrorFrame();
            return true;
        }
        /// <summary>
        /// A failed required check returns false without a second toast. Optional empty text skips
        /// the format test and passes, but whitespace-only optional text is not empty here and goes
        /// to Utils.isEmailAddress.
        /// </summary>
        internal async Task<bool> EmailValidation()
        {
            var nullOrEmptyStatus = await NullOrEmptyValidatetion();
            if (nullOrEmptyStatus)
            {
                // The toast joins Title and the localized "FormatError" with ". ", unlike the
                // required toast's plain space.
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

        /// <summary>
        /// Same flow as EmailValidation, with Utils.isNumericString as the format test; empty
        /// optional text passes.
        /// </summary>
        internal async Task<bool> NumericValidation()
        {
            var nullOrEmptyStatus = await NullOrEmptyValidatetion();
            if (nullOrEmptyStatus)
            {
                if (!string.IsNullOrEmpty(Text) && !Utils.isNumericString(Text))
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
        /// <summary>
        /// Same flow as EmailValidation, with Utils.isLetterString as the format test; empty
        /// optional text passes.
        /// </summary>
        internal async Task<bool> LetterValidation()
        {
            var nullOrEmptyStatus = await NullOrEmptyValidatetion();
            if (nullOrEmptyStatus)
            {
                if (!string.IsNullOrEmpty(Text) && !Utils.isLetterString(Text))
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
        /// <summary>
        /// Registered under the name TextMask even though the field is MaskProperty. The setter
        /// ignores null like the other string properties.
        /// </summary>
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(TextMask), typeof(string), typeof(OutlinedEntry), null, BindingMode.TwoWay);

        public string TextMask
        {
            get { return (string)base.GetValue(OutlinedEntry.MaskProperty); }
            set
            {
                if (value != null)
                {
                    base.SetValue(OutlinedEntry.MaskProperty, value);
                    OnPropertyChanged(nameof(TextMask));
                }
            }
        }

        /// <summary>
        /// Controls both the awaited checks and the live border update in TextChanged; when false,
        /// only the format checks can fail.
        /// </summary>
        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(OutlinedEntry), false, BindingMode.TwoWay);

        public bool IsRequired
        {
            get { return (bool)base.GetValue(OutlinedEntry.RequiredProperty); }
            set
            {
                base.SetValue(OutlinedEntry.RequiredProperty, value);
                OnPropertyChanged(nameof(IsRequired));
            }
        }

        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(OutlinedEntry), true, BindingMode.TwoWay);

        public bool ShowHeader
        {
            get { return (bool)base.GetValue(OutlinedEntry.ShowHeaderProperty); }
            set
            {
                base.SetValue(OutlinedEntry.ShowHeaderProperty, value);
                OnPropertyChanged(nameof(ShowHeader));
            }
        }

        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(OutlinedEntry), null, BindingMode.TwoWay);

        public string PlaceHolder
        {
            get { return (string)base.GetValue(OutlinedEntry.PlaceHolderProperty); }
            set
            {
                if (value != null)
                {
                    base.SetValue(OutlinedEntry.PlaceHolderProperty, value);
                    OnPropertyChanged(nameof(PlaceHolder));
                }
            }
        }

        public static readonly BindableProperty PasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(OutlinedEntry), false, BindingMode.TwoWay);

        public bool IsPassword
        {
            get { return (bool)base.GetValue(OutlinedEntry.PasswordProperty); }
            set
            {
                base.SetValue(OutlinedEntry.PasswordProperty, value);
                OnPropertyChanged(nameof(IsPassword));
            }
        }

        /// <summary>
        /// Defaults to null, so no keyboard is chosen unless a caller sets one.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(KeyboardType), typeof(Keyboard), typeof(OutlinedEntry), null, BindingMode.TwoWay);

        public Keyboard KeyboardType
        {
            get { return (Keyboard)base.GetValue(OutlinedEntry.KeyboardProperty); }
            set
            {
                base.SetValue(OutlinedEntry.KeyboardProperty, value);
                OnPropertyChanged(nameof(KeyboardType));
            }
        }

        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(OutlinedEntry), 9999, BindingMode.TwoWay);

        public int MaxLength
        {
            get { return (int)base.GetValue(OutlinedEntry.MaxLengthProperty); }
            set
            {
                base.SetValue(OutlinedEntry.MaxLengthProperty, value);
                OnPropertyChanged(nameof(MaxLength));
            }
        }

        /// <summary>
        /// Also defaults to 9999. With that default MinLengthValidation rejects any non-empty text
        /// shorter than 9999 characters, so the check is meaningful only once MinLength is set.
        /// </summary>
        public static readonly BindableProperty MinLengthProperty = BindableProperty.Create(nameof(MinLength), typeof(int), typeof(OutlinedEntry), 9999, BindingMode.TwoWay);

        public int MinLength
        {
            get { return (int)base.GetValue(OutlinedEntry.MinLengthProperty); }
            set
            {
                base.SetValue(OutlinedEntry.MinLengthProperty, value);
                OnPropertyChanged(nameof(MinLength));
            }
        }

        public static readonly BindableProperty AllowOnlyAlfabeticCharactersProperty = BindableProperty.Create(nameof(AllowOnlyAlfabeticCharacters), typeof(bool), typeof(OutlinedEntry), false, BindingMode.TwoWay);

        public bool AllowOnlyAlfabeticCharacters
        {
            get { return (bool)base.GetValue(OutlinedEntry.AllowOnlyAlfabeticCharactersProperty); }
            set
            {
                base.SetValue(OutlinedEntry.AllowOnlyAlfabeticCharactersProperty, value);
                OnPropertyChanged(nameof(AllowOnlyAlfabeticCharacters));
            }
        }



        /// <summary>
        /// For example, with MinLength 8 and Text "abc12", length 5 &lt; 8 fails and the
        /// "MinLengthWarning" format string receives 8. Optional empty text returns true early; the
        /// border was already restored by NullOrEmptyValidatetion.
        /// </summary>
        internal async Task<bool> MinLengthValidation()
        {
            var nullOrEmptyStatus = await NullOrEmptyValidatetion();

            if (nullOrEmptyStatus)
            {
                if (IsRequired)
                {
                    // Text is non-null here, because the required check just passed.
                    if (Text.Length < MinLength)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), Title + " " + string.Format(LocalizationHelper.GetString("MinLengthWarning"), MinLength), ToastNotificationType.Error, 2);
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
                    else if (Text.Length < MinLength)
                    {
                        // Whitespace counts toward the length on this optional path, so "        "
                        // satisfies MinLength 8.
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
        /// InitializeComponent must run first, because it creates EntryTextView and
        /// EntryTextViewBorder, which later handlers use.
        /// </summary>
        public OutlinedEntry()
        {
            InitializeComponent();
            BindingContext = this;
        }

        /// <summary>
        /// Runs on each edit of the inner entry. The letter filter runs before the required check,
        /// so the border reflects the text after filtering.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            if (AllowOnlyAlfabeticCharacters)
            {
                var entry = (Xamarin.Forms.Entry)sender;
                if (!string.IsNullOrEmpty(entry.Text))
                {
                    // char.IsLetter accepts Unicode letters, so "é" is kept while digits, spaces
                    // and punctuation are removed. For example, "ab1 c" becomes "abc".
                    var processed = entry.Text.All(chr => char.IsLetter(chr));
                    if (!processed)
                    {
                        // Removes every non-letter character, wherever it was typed. Setting
                        // entry.Text raises TextChanged again, which re-runs this check on the
                        // cleaned text.
                        string r = new string(entry.Text.Where(chr => char.IsLetter(chr)).ToArray());
                        entry.Text = r;
                    }
                }

            }

            // Live feedback only: it toggles the red border but shows no toast.
            if (IsRequired)
            {
                ShowEmptyError();
            }
        }

        /// <summary>
        /// Reads the inner entry's text, not Text, and treats whitespace-only input as empty.
        /// </summary>
        private void ShowEmptyError()
        {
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
        /// Also moves focus into the field, so a failed check puts the cursor where the user must
        /// correct it.
        /// </summary>
        private void ShowErrorFrame()
        {
            EntryTextViewBorder.BorderColor = Color.Red;
            EntryTextView.Focus();
        }
        /// <summary>
        /// Focuses the field without changing the border, unlike ShowErrorFrame.
        /// </summary>
        public void FocusForEnrtry()
        {
            EntryTextView.Focus();
        }

        /// <summary>
        /// Uses the current BorderColor value. A later change to BorderColor does not repaint the
        /// border until this runs again.
        /// </summary>
        private void HideErrorFrame()
        {
            EntryTextViewBorder.BorderColor = BorderColor;
        }

        /// <summary>
        /// Copies only Text changes, and goes through the Text setter, so a null from the entry is
        /// dropped while "" is stored.
        /// </summary>
        private void EntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Xamarin.Forms.Entry.TextProperty.PropertyName)
            {
                Text = ((Entry)sender).Text;
            }

        }
    }
}
