/*
 * Subclasses Xamarin.Forms controls, adding bindable settings to Picker and BoxView and a typing
 * mask to Entry. In BorderlessEntry, setting Mask rebuilds a map of the mask's literal characters
 * and attaches the TextChanged handler. That handler then inserts missing literals into the text
 * and trims input that is longer than the mask. The remaining classes add no members to their base
 * control.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valdelor.Etailer.Renderers
{
    public class BorderlessPicker : Picker
    {
        public static readonly BindableProperty iOSDoneButtonTextProperty = BindableProperty.Create("DoneButtonText", typeof(string), typeof(BorderlessPicker), null);
        public static readonly BindableProperty iOSPickerTitleProperty = BindableProperty.Create("CancelButtonText", typeof(string), typeof(BorderlessPicker), null);
        public static readonly BindableProperty iOSDoneButtonTextColorProperty = BindableProperty.Create("iOSDoneButtonTextColor", typeof(Color), typeof(BorderlessPicker), null);

        public string iOSDoneButtonText
        {
            get => GetValue(iOSDoneButtonTextProperty) as string;
            set => SetValue(iOSDoneButtonTextProperty, value);
        }
        public string iOSPickerTitle
        {
            get => GetValue(iOSPickerTitleProperty) as string;
            set => SetValue(iOSPickerTitleProperty, value);
        }
        public Color iOSDoneButtonTextColor
        {
            get => (Color)GetValue(iOSDoneButtonTextColorProperty);
            set => SetValue(iOSDoneButtonTextColorProperty, value);
        }
    }

    public class BorderlessEntry : Entry
    {
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(Mask), typeof(string), typeof(BorderlessEntry));

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Maps each index in Mask to the literal character required there. It is null while no
        /// mask is set, which makes OnEntryTextChanged return at once.
        /// </summary>
        private System.Collections.Generic.IDictionary<int, char> _positions;

        private void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var dict = new System.Collections.Generic.Dictionary<int, char>();

            // Every character other than 'X' counts as a fixed literal, so Mask "XXX-XX" yields
            // the single entry {3: '-'}.
            for (int i = 0; i < Mask.Length; i++)
                if (Mask[i] != 'X')
                    dict.Add(i, Mask[i]);

            _positions = dict;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var e = sender as Entry;

            var cur = e.Text;

            if (string.IsNullOrWhiteSpace(cur) || _positions == null)
                return;

            // Text that is exactly "(0" is cut by two characters, which leaves an empty string.
            if (cur.Equals("(0"))
            {
                e.Text = cur.Remove(cur.Length - 2);
                return;
            }

            // Input longer than the mask loses its last character. Assigning Text raises
            // TextChanged again, so the trimmed text passes through this handler once more.
            if (cur.Length > Mask.Length)
            {
                e.Text = cur.Remove(cur.Length - 1);
                return;
            }

            // A literal is inserted at its index only once the text reaches that index and holds a
            // different character there. With Mask "XXX-XX", typing "1234" finds "4" at index 3,
            // so '-' is inserted and the text becomes "123-4".
            foreach (var pos in _positions)
            {
                if (cur.Length >= pos.Key + 1)
                {
                    var value = pos.Value.ToString();
                    if (cur.Substring(pos.Key, 1) != value)
                        cur = cur.Insert(pos.Key, value);
                }
            }

            // Assigning only when the text differs ends the re-raised TextChanged pass. On that
            // pass "123-4" already has '-' at index 3 and is left unchanged.
            if (e.Text != cur)
                e.Text = cur;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == MaskProperty.PropertyName)
            {
                SetPositions();
                // Removing the handler before adding it keeps at most one subscription, however
                // often Mask is set. An empty mask leaves no handler attached.
                this.TextChanged -= OnEntryTextChanged;
                if (!string.IsNullOrEmpty(Mask))
                    this.TextChanged += OnEntryTextChanged;
            }
        }
    }

    public class BorderlessEditor : Editor
    {
    }

    public class BorderlessSearchBar : SearchBar
    {
    }

    public class CircleView : BoxView
    {
        public static readonly BindableProperty BadgeCornerRadiusProperty = BindableProperty.Create(propertyName: nameof(BadgeCornerRadius), typeof(double), typeof(CircleView), defaultValue: (double)0);
        public double BadgeCornerRadius
        {
            get => (double)GetValue(BadgeCornerRadiusProperty);
            set => SetValue(BadgeCornerRadiusProperty, value);
        }
    }

    public class OTPEntry : Entry
    {

    }

}
