// Stands in for Plugin.Multilingual: the device's culture is this process's UI culture.
using System.Globalization;
using Plugin.Multilingual.Abstractions;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new Multilingual();

        class Multilingual : IMultilingual
        {
            CultureInfo current;
            public CultureInfo DeviceCultureInfo => CultureInfo.CurrentUICulture;
            public CultureInfo CurrentCultureInfo { get => current ?? DeviceCultureInfo; set => current = value; }
        }
    }
}

namespace Plugin.Multilingual.Abstractions
{
    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }
        CultureInfo DeviceCultureInfo { get; }
    }
}
