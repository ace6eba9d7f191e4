/*
 * Per-field switches for the address form, where Enabled says whether a field is shown and
 * Required whether it must be filled. Some fields, such as country and county, only have an
 * Enabled flag. The last three flags cover checkout steps, billing-type choice and a default
 * identity number, and no logic here reads any of them.
 */
namespace Valdelor.Etailer.Models {
	public class AddressSettingsModel
	{
		public bool CityEnabled { get; set; }
		public bool CityRequired { get; set; }
		public bool CompanyEnabled { get; set; }
		public bool CompanyRequired { get; set; }
		public bool CountryEnabled { get; set; }
		public bool CountyEnabled { get; set; }
		public bool DistrictEnabled { get; set; }
		public bool FaxEnabled { get; set; }
		public bool FaxRequired { get; set; }
		public bool IdentityNumberRequired { get; set; }
		public bool IdentityNumberEnabled { get; set; }
		public bool PhoneEnabled { get; set; }
		public bool PhoneRequired { get; set; }
		public bool StateProvinceEnabled { get; set; }
		public bool StreetAddress2Enabled { get; set; }
		public bool StreetAddress2Required { get; set; }
		public bool StreetAddressEnabled { get; set; }
		public bool StreetAddressRequired { get; set; }
		public bool ZipPostalCodeEnabled { get; set; }
		public bool ZipPostalCodeRequired { get; set; }
        public bool DisableBillingAddressCheckoutStep {get;set;}
        public bool OBBillingTypeChooseEnabled {get;set;}
        public bool IdentityNumberSetDefaultValue { get; set; }
    }
}
