namespace Valdelor.Etailer.Views.Partial
{
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;

    using Valdelor.Etailer.Helpers;
    using Valdelor.Etailer.Renderers;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Defines the <see cref="HorizontalCustomEntry" />.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalCustomEntry : Xamarin.Forms.StackLayout
    {
        /// <summary>
        /// Defines the TextProperty.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(HorizontalCustomEntry),
            string.Empty,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the TitleProperty.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            "Title",
            typeof(string),
            typeof(HorizontalCustomEntry),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the MaskProperty.
        /// </summary>
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(
            "TextMask",
            typeof(string),
            typeof(VerticalCustomEntry),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the RequiredProperty.
        /// </summary>
        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(
            "IsRequired",
            typeof(bool),
            typeof(VerticalCustomEntry),
            false,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the PasswordProperty.
        /// </summary>
        public static readonly BindableProperty PasswordProperty = BindableProperty.Create(
            "IsPassword",
            typeof(bool),
            typeof(VerticalCustomEntry),
            false,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the KeyboardProperty.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
            "KeyboardType",
            typeof(Keyboard),
            typeof(VerticalCustomEntry),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the MinLengthProperty.
        /// </summary>
        public static readonly BindableProperty MinLengthProperty = BindableProperty.Create(
            "MinLength",
            typeof(int),
            typeof(VerticalCustomEntry),
            9999,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the MaxLengthProperty.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(
            "MaxLength",
            typeof(int),
            typeof(VerticalCustomEntry),
            9999,
            BindingMode.TwoWay);

        /// <summary>
        /// Defines the AllowOnlyAlfabeticCharactersProperty.
        /// </summary>
        public static readonly BindableProperty AllowOnlyAlfabeticCharactersProperty = BindableProperty.Create(
            "AllowOnlyAlfabeticCharacters",
            typeof(bool),
            typeof(VerticalCustomEntry),
            false,
            BindingMode.TwoWay);

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalCustomEntry"/> class.
        /// </summary>
        public HorizontalCustomEntry()
        {
            this.InitializeComponent();
            // The XAML binds Title, Text, MaxLength, TextMask, IsPassword and KeyboardType with
            // plain Binding paths, so the control serves as its own binding source and those paths
            // resolve against the properties below.
            this.BindingContext = this;
        }

        /// <summary>
        /// Gets or sets the Text.
        /// </summary>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set
            {
                this.SetValue(TextProperty, value);
                // Raising the change by name notifies bindings that read this property through the
                // self BindingContext, including the inner entry's two-way Text binding.
                this.OnPropertyChanged(nameof(this.Text));
            }
        }

        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set
            {
                this.SetValue(TitleProperty, value);
                this.OnPropertyChanged(nameof(this.Title));
            }
        }

        /// <summary>
        /// The NullOrEmptyValidatetion.
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        internal async Task<bool> NullOrEmptyValidatetion()
        {
            if (this.IsRequired)
            {
                // Whitespace-only input counts as empty, so "   " fails a required field just like
                // null or "".
                if (string.IsNullOrEmpty(this.Text) || string.IsNullOrWhiteSpace(this.Text))
                {
                    // The toast reads as the field title followed by the localized "IsRequired"
                    // text, so an empty Title leaves only the message.
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + " " + LocalizationHelper.GetString("IsRequired"), ToastNotificationType.Error, 2, null, true);

                    this.ShowErrorFrame();

                    return false;
                }
            }

            // Reached when the field is not required or holds non-blank text; clearing here resets
            // a red border left by an earlier failed check.
            this.HideErrorFrame();

            return true;
        }

        /// <summary>
        /// The EmailValidation.
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        internal async Task<bool> EmailValidation()
        {
            // The format check runs only when the required check passes. A non-required field with
            // empty text also passes that check and skips the e-mail test.
            if (await this.NullOrEmptyValidatetion())
            {
                if (!string.IsNullOrEmpty(this.Text) && !Utils.isEmailAddress(this.Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2, null, true);

                    this.ShowErrorFrame();

                    return false;
                }
            }
            else
            {
                // The required check has already shown its toast and red border, so this returns
                // false without a second message.
                return false;
            }

            // Reached only when the required and format checks both pass.
            this.HideErrorFrame();

            return true;
        }

        /// <summary>
        /// The NumericValidation.
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        internal async Task<bool> NumericValidation()
        {
            // Same order as the e-mail check: required first, then the format test with
            // Utils.isNumericString.
            if (await this.NullOrEmptyValidatetion())
            {
                if (!Utils.isNumericString(this.Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2, null, true);

                    this.ShowErrorFrame();

                    return false;
                }
            }
            else
            {
                // The failure feedback was already shown by the required check.
                return false;
            }

            this.HideErrorFrame();

            return true;
        }

        /// <summary>
        /// The LetterValidation.
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        internal async Task<bool> LetterValidation()
        {
            // Same order as the e-mail check: required first, then the format test with
            // Utils.isLetterString.
            if (await this.NullOrEmptyValidatetion())
            {
                if (!Utils.isLetterString(this.Text))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), this.Title + ". " + LocalizationHelper.GetString("FormatError"), ToastNotificationType.Error, 2, null, true);

                    this.ShowErrorFrame();

                    return false;
                }
            }
            else
            {
                // The failure feedback was already shown by the required check.
                return false;
            }

            this.HideErrorFrame();

            return true;
        }

        /// <summary>
        /// Gets or sets the TextMask.
        /// </summary>
        public string TextMask
        {
            get { return (string)this.GetValue(MaskProperty); }
            set
            {
                this.SetValue(MaskProperty, value);
                this.OnPropertyChanged(nameof(this.TextMask));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsRequired.
        /// </summary>
        public bool IsRequired
        {
            get { return (bool)this.GetValue(RequiredProperty); }
            set
            {
                this.SetValue(RequiredProperty, value);
                this.OnPropertyChanged(nameof(this.IsRequired));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsPassword.
        /// </summary>
        public bool IsPassword
        {
            get { return (bool)this.GetValue(PasswordProperty); }
            set
            {
                this.SetValue(PasswordProperty, value);
                this.OnPropertyChanged(nameof(this.IsPassword));
            }
        }

        /// <summary>
        /// Gets or sets the KeyboardType.
        /// </summary>
        public Keyboard KeyboardType
        {
            get { return (Keyboard)this.GetValue(KeyboardProperty); }
            set
            {
                this.SetValue(KeyboardProperty, value);
                this.OnPropertyChanged(nameof(this.KeyboardType));
            }
        }

        /// <summary>
        /// Gets or sets the MinLength.
        /// </summary>
        public int MinLength
        {
            get { return (int)this.GetValue(MinLengthProperty); }
            set
            {
                this.SetValue(MinLengthProperty, value);
                this.OnPropertyChanged(nameof(this.MinLength));
            }
        }

        /// <summary>
        /// Gets or sets the MaxLength.
        /// </summary>
        public int MaxLength
        {
            get { return (int)this.GetValue(MaxLengthProperty); }
            set
            {
                this.SetValue(MaxLengthProperty, value);
                this.OnPropertyChanged(nameof(this.MaxLength));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether AllowOnlyAlfabeticCharacters.
        /// </summary>
        public bool AllowOnlyAlfabeticCharacters
        {
            get { return (bool)this.GetValue(AllowOnlyAlfabeticCharactersProperty); }
            set
            {
                this.SetValue(AllowOnlyAlfabeticCharactersProperty, value);
                this.OnPropertyChanged(nameof(this.AllowOnlyAlfabeticCharacters));
            }
        }

        /// <summary>
        /// The TextChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="TextChangedEventArgs"/>.</param>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering happens while the user types, before the required-field border is updated,
            // so the border reflects the filtered text.
            if (this.AllowOnlyAlfabeticCharacters)
            {
                var entry = (BorderlessEntry)sender;

                if (!string.IsNullOrEmpty(entry.Text))
                {
                    // The whole string is scanned, not just the newest character, so any letter
                    // check fails as long as one non-letter remains anywhere.
                    bool alphaNumeric = entry.Text.All(chr => char.IsLetter(chr));

                    // Every non-letter is dropped, wherever it was typed. Example: "a1b" becomes "ab".
                    if (!alphaNumeric)
                    {
                        // Remove the non-letter characters
                        string str = new string(entry.Text.Where(chr => char.IsLetter(chr)).ToArray());

                        // Set the Old value
                        entry.Text = str;
                    }
                }
            }

            // Live feedback while typing only changes the border colour; toasts come only from the
            // validation methods.
            if (this.IsRequired)
            {
                this.ShowEmptyError();
            }
        }

        /// <summary>
        /// The ShowEmptyError.
        /// </summary>
        private void ShowEmptyError()
        {
            // This reads the inner entry rather than Text, so it sees the value just filtered
            // above even if the Text binding has not caught up yet.
            if (string.IsNullOrEmpty(this.EntryTextView.Text) || string.IsNullOrWhiteSpace(this.EntryTextView.Text))
            {
                this.ShowErrorFrame();
            }
            else
            {
                this.HideErrorFrame();
            }
        }

        /// <summary>
        /// The ShowErrorFrame.
        /// </summary>
        private void ShowErrorFrame()
        {
            // Red marks the field as invalid; HideErrorFrame sets Transparent, not the colour from
            // FrameStyle.
            this.EntryTextViewBorder.BorderColor = Xamarin.Forms.Color.Red;
            // Moving focus to the invalid field puts the cursor where the user has to correct the
            // input.
            this.EntryTextView.Focus();
        }

        /// <summary>
        /// The HideErrorFrame.
        /// </summary>
        private void HideErrorFrame()
        {
            // Called on every successful check, so a field that becomes valid loses the red
            // border.
            this.EntryTextViewBorder.BorderColor = Xamarin.Forms.Color.Transparent;
        }

        /// <summary>
        /// The EntryPropertyChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="PropertyChangedEventArgs"/>.</param>
        private void EntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Text changes on the inner entry are copied to this control; other property
            // changes are ignored.
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                // Sender is cast to Entry, so this handler expects an Entry or a subclass such as
                // BorderlessEntry.
                this.Text = ((Xamarin.Forms.Entry)sender).Text;
            }
        }
    }
}
