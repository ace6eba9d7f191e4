/*
 * One store or contact location with address text, region ids and names, coordinates and a phone
 * number. ContactList is a static list that starts empty and is shared by every user of the type.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models
{
   public class ContactFormModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int CountryId { get; set; }
        public string CountryName { get; set; }
        public int CityId { get; set; }
        public string CityName { get; set; }
        public int CountyId { get; set; }
        public string CountyName { get; set; }
        public int DistrictId { get; set; }
        public string DistrictName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Phone { get; set; }

        public static List<ContactFormModel> ContactList = new List<ContactFormModel>();
    }
}
