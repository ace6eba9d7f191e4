/*
 * An Id/Name pair whose ToString returns Name, so controls that show items through ToString
 * display the name.
 */
using System;

namespace Valdelor.Etailer.Models
{
    public class BaseItemModel
    {
        public String Name { get; set; }

        public int Id { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
