// Stands in for Android.Text and Android.Text.Style: a spannable title and the size span set on it.
using System.Collections.Generic;

namespace Android.Text
{
    public enum SpanTypes { ExclusiveExclusive = 33 }

    public class SpannableStringBuilder : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string text;
        public SpannableStringBuilder(Java.Lang.ICharSequence text) { this.text = text?.ToString() ?? ""; }
        public List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans { get; } = new List<(Java.Lang.Object, int, int, SpanTypes)>();
        public int Length() => text.Length;
        /// <summary>
        /// Spans reaching past the text are recorded here, where Android's SpannableStringBuilder
        /// throws IndexOutOfBoundsException.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end, flags));
        public override string ToString() => text;
    }
}

namespace Android.Text.Style
{
    public class AbsoluteSizeSpan : Java.Lang.Object
    {
        public AbsoluteSizeSpan(int size, bool dip) { Size = size; Dip = dip; }
        public int Size { get; }
        public bool Dip { get; }
    }
}
