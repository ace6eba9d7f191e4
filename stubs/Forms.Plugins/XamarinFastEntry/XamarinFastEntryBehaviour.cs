// Stands in for XamarinFastEntry.Behaviors: applies Mask ('#' takes one typed letter or digit) and MaxLength to an Entry's text.
using System.Text;
using Xamarin.Forms;

namespace XamarinFastEntrySample.FastEntry
{
    public class XamarinFastEntryBehaviour : Behavior<Entry>
    {
        public string Mask { get; set; }
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry entry) { entry.TextChanged += OnTextChanged; base.OnAttachedTo(entry); }
        protected override void OnDetachingFrom(Entry entry) { entry.TextChanged -= OnTextChanged; base.OnDetachingFrom(entry); }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue ?? "";
            if (!string.IsNullOrEmpty(Mask)) text = ApplyMask(text);
            if (MaxLength > 0 && text.Length > MaxLength) text = text.Substring(0, MaxLength);
            if (text != (e.NewTextValue ?? "")) ((Entry)sender).Text = text;
        }

        string ApplyMask(string text)
        {
            var raw = new StringBuilder();
            foreach (var c in text) if (char.IsLetterOrDigit(c)) raw.Append(c);
            var sb = new StringBuilder();
            int i = 0;
            foreach (var m in Mask)
            {
                if (i >= raw.Length) break;
                if (m == '#') sb.Append(raw[i++]);
                else { sb.Append(m); if (raw[i] == m) i++; }
            }
            return sb.ToString();
        }
    }
}

namespace XamarinFastEntry.Behaviors { class Namespace { } }
