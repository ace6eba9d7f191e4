/*
 * Nested enumerations shared by the SDK, reached as Enums.OS, Enums.Priorities and so on; members
 * count from zero unless a value is set, and DeviceGroup keeps Turkish display text in Description
 * attributes.
 */
using System.ComponentModel;

namespace Valdelor.NotificationSDK.Enums
{
    public static class Enums
    {
        public enum ActivePassiveFilter { 
            Pasif,
            Aktif 
        }

        public enum DeviceGroup
        {
            [Description("Test Cihazlarına")]
            Test = 1,
            [Description("Tüm Cihazlara")]
            All = 2,
        }

        public enum EventType
        {
            NotificationIsRead = 1,
            Beacon = 2,
            Location = 3,
            Button = 4
        }

        public enum OS
        {
            ANDROID,
            IOS,
        }

        public enum Priorities
        {
            Düşük = 1,
            Orta,
            Yüksek
        }
        //Basit,Resim,HTML
        public enum PushTypes
        {
            Basit,
            Resim,
            HTML,
            /// <summary>
            /// Simple, Image and Interactive are aliases equal to 0, 1 and 2, the values of the
            /// Turkish members.
            /// </summary>
            Simple = Basit,
            Image = Resim,
            Interactive = HTML
        }

    }
}
