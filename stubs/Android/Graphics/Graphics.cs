// Stands in for Android.Graphics and Android.Graphics.Drawables: colours, bitmaps (the fetched bytes), drawables and colour filters.
namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public static Color Transparent => new Color(0);
        public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha << 24 | red << 16 | green << 8 | blue);
        public static implicit operator int(Color color) => color.argb;
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(byte[] data) { Data = data; }
        // The encoded image as it was read.
        public byte[] Data { get; }
        public int ByteCount => Data.Length;
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Any non-empty slice becomes a bitmap here, even if it is not an image; Android returns
        /// null for data it cannot decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => length > 0 ? new Bitmap(data[offset..(offset + length)]) : null;
        public static Bitmap DecodeResource(Content.Res.Resources res, int id) => id != 0 ? new Bitmap(System.Array.Empty<byte>()) : null;
    }

    public class ColorFilter : Java.Lang.Object { }

    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(int mul, int add) { Mul = mul; Add = add; }
        public int Mul { get; }
        public int Add { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;
        public ColorFilter ColorFilter { get; private set; }
        public Drawable Mutate() => this;
        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}
