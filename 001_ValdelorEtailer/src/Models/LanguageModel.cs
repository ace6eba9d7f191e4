/*
 * A language option: its id, display name and culture string.
 */
namespace Valdelor.Etailer.Models
{
    public class LanguageModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string LanguageCulture { get; set; }
    }
}
