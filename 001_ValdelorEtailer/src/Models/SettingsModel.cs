/*
 * Holds one key and value string pair for a setting.
 */
namespace Valdelor.Etailer.Models
{
    public class SettingsModel
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
