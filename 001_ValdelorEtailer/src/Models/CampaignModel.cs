/*
 * Campaign banner data with an image, alt text, order and entity name. FormattedDisplayText runs
 * DisplayText through Utils.StripHTML on every read, so the stored text keeps its markup.
 */
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Models
{
    public class CampaignModel
    {
        public int DisplayOrder { get; set; }
        public string DisplayText { get; set; }
        public string Alt { get; set; }
        public string ImagePath { get; set; }
        public string EntityName { get; set; }

        public string FormattedDisplayText
        {
            get
            {
                return Utils.StripHTML(DisplayText);
            }
        }
    }

}
