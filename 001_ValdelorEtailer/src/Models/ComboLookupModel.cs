/*
 * A text/value option for pickers; ToString returns Text so it can be shown directly,
 * OptionalValue carries an extra value and Selected marks a preselected entry.
 */
using System;

namespace Valdelor.Etailer.Models
{
    public class ComboLookupModel
    {
        public String Text { get; set; }

        public String Value { get; set; }

        public String OptionalValue { get; set; }

        public bool Selected { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
