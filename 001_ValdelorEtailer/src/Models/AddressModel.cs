/*
 * Holds one customer address for list binding and for sending to the server, and turns it into
 * multi-line display text. IsSelected is the only property that raises PropertyChanged, so a list
 * can follow which address is chosen. GetBillingAddress and GetShippingAddress build the text from
 * Address1, the district/county pair and, for some retailers chosen by App.AppCustomer, the
 * state-province/country pair. SetAddressSettings reads a server response into static flat/lift
 * flags that every instance shares. SetAddressModelObject wraps a subset of the fields under an
 * "Address" key for a request body.
 */
using System;
using System.ComponentModel;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valdelor.Etailer.Helpers;
using static Valdelor.Etailer.Services.Constants;

namespace Valdelor.Etailer.Models
{
    public class AddressModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsSelected; writes should go through the property so the change event
        /// fires.
        /// </summary>
        private bool isSelected;

        public int Id { get; set; }

        public String FirstName { get; set; }

        public String LastName { get; set; }

        public String Email { get; set; }

        public String Company { get; set; }

        public String Description { get; set; }

        public String Address1 { get; set; }

        public String Address2 { get; set; }

        /// <summary>
        /// The ids are nullable, so an unchosen country, city, county or district stays null and
        /// SetAddressModelObject sends it as a JSON null rather than 0.
        /// </summary>
        public int? CountryId { get; set; }

        public string CountryName { get; set; }

        public int? CityId { get; set; }

        public String CityName { get; set; }

        public int? CountyId { get; set; }

        public String CountyName { get; set; }

        public int? DistrictId { get; set; }

        public String DistrictName { get; set; }

        public string ZipPostalCode { get; set; }

        public string PhoneCode { get; set; }

        public String FaxNumber { get; set; }

        public String PhoneNumber { get; set; }

        public string IdentityNumber { get; set; }

        public string TaxNumber { get; set; }

        public string TaxOffice { get; set; }

        public int? StateProvinceId { get; set; }

        public string StateProvinceName { get; set; }

        /// <summary>
        /// For the FenreVio retailer this is always empty, which also drops the
        /// province/country line from the formatted addresses.
        /// </summary>
        public string FormattedStateProvinceName
        {
            get
            {
                return App.AppCustomer == ValdelorMobileEtailerCustomerEnum.FenreVio ? string.Empty : StateProvinceName;
            }
            // The setter ignores its value, so binding or deserialization writes leave the result
            // unchanged; the getter always derives it from StateProvinceName and App.AppCustomer.
            set
            {
                
            }
        }

        /// <summary>
        /// A free-text city, separate from CityId and CityName; SetAddressModelObject sends this
        /// one and neither of the others.
        /// </summary>
        public string City { get; set; }

        public bool IsDeliveryAddress { get; set; }

        public bool IsBillingAddress { get; set; }

        public int? BillingAddressType { get; set; }
        /// <summary>
        /// Neither this flag nor NoInvoiceRequired is written by SetAddressModelObject.
        /// </summary>
        public bool IsClickAndCollect { get; set; }
        public bool NoInvoiceRequired { get; set; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Skips the event when the value is unchanged, so re-setting the same selection
                // does not trigger redundant UI updates.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when at least one handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds the billing text line by line, for example Address1 "A", district "D", county
        /// "C", province "S", country "K" and phone code "90" under Default give "A\nD, C\nS /
        /// K\n90", while under FenreVio they give "A\nD, C\n90". The argument must not be null.
        /// </summary>
        internal static string GetBillingAddress(AddressModel billingAddress)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(billingAddress.Address1);

            // The district line needs both names; if only one of them is set, neither is shown.
            if (!string.IsNullOrEmpty(billingAddress.DistrictName) && !string.IsNullOrEmpty(billingAddress.CountyName))
            {
                stringBuilder.Append("\n" + billingAddress.DistrictName + ", " + billingAddress.CountyName);
            }

            // Only the retailers in the first group get a province/country line; FenreVio,
            // DrabeNor, EgyptTelleren and any value not listed add nothing here.
            switch (App.AppCustomer)
            {
                case ValdelorMobileEtailerCustomerEnum.Default:
                case ValdelorMobileEtailerCustomerEnum.TeldeVio:
                case ValdelorMobileEtailerCustomerEnum.Ralderel:
                case ValdelorMobileEtailerCustomerEnum.Dornetec:
                case ValdelorMobileEtailerCustomerEnum.Zalmera:
                case ValdelorMobileEtailerCustomerEnum.Lornetia:
                    // For these retailers FormattedStateProvinceName equals StateProvinceName, and
                    // the line also needs CountryName to be set.
                    if (!string.IsNullOrEmpty(billingAddress.FormattedStateProvinceName) && !string.IsNullOrEmpty(billingAddress.CountryName))
                    {
                        stringBuilder.Append("\n" + billingAddress.FormattedStateProvinceName + " / " + billingAddress.CountryName);
                    }
                    break;
                case ValdelorMobileEtailerCustomerEnum.FenreVio:
                case ValdelorMobileEtailerCustomerEnum.DrabeNor:
                case ValdelorMobileEtailerCustomerEnum.EgyptTelleren:
                default:
                    break;
            }

            // PhoneCode goes last on its own line; this is the one part the shipping version
            // leaves out.
            if (!string.IsNullOrEmpty(billingAddress.PhoneCode))
            {
                stringBuilder.Append("\n" + billingAddress.PhoneCode);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// These flags are static, so one SetAddressSettings call on any instance changes them for
        /// all addresses.
        /// </summary>
        public static bool FlatEnabled { get; set; }
        
        public static bool FlatRequired { get; set; }
        
        public static bool LiftEnabled { get; set; }

        public static bool LiftRequired { get; set; }

        /// <summary>
        /// Set to true only after a response with code 1 is applied; nothing in this class sets it
        /// back to false.
        /// </summary>
        public static bool HasSetting;

        /// <summary>
        /// Expects a JSON object holding "AddressSettings" and "ResponseInfo" objects. If either
        /// key is missing or the text does not parse, the call throws and the exception reaches the
        /// caller unchanged.
        /// </summary>
        public void SetAddressSettings(string value)
        {
            try
            {
                JObject jObject = JObject.Parse(value);
                // Re-parsing the token's text turns it into a JObject, which throws if the value
                // is not a JSON object.
                JObject AddressSettingsJObject = JObject.Parse(jObject.GetValue("AddressSettings").ToString());
                // Only a response code of 1 applies the settings; any other code leaves the static
                // flags and HasSetting as they were.
                int resultCode = Convert.ToInt32(JObject.Parse(jObject.GetValue("ResponseInfo").ToString()).GetValue("Code"));

                if (resultCode == 1)
                {
                    // Each flag is updated only when its key is present, so an absent key keeps
                    // the value from an earlier call or the default false.
                    if (AddressSettingsJObject.GetValue("OBFlatEnabled") != null)
                    {
                        FlatEnabled = Convert.ToBoolean(AddressSettingsJObject.GetValue("OBFlatEnabled"));
                    }
                    if (AddressSettingsJObject.GetValue("OBFlatRequire") != null)
                    {
                        FlatRequired = Convert.ToBoolean(AddressSettingsJObject.GetValue("OBFlatRequire"));
                    }
                    if (AddressSettingsJObject.GetValue("OBLiftEnabled") != null)
                    {
                        LiftEnabled = Convert.ToBoolean(AddressSettingsJObject.GetValue("OBLiftEnabled"));
                    }
                    if (AddressSettingsJObject.GetValue("OBLiftRequire") != null)
                    {
                        LiftRequired = Convert.ToBoolean(AddressSettingsJObject.GetValue("OBLiftRequire"));
                    }
                    HasSetting = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Produces {"Address": {...}} with ids, names, contact, tax and role fields. If any step
        /// throws, for example on a null model, the exception is caught and the outer object comes
        /// back without the "Address" key.
        /// </summary>
        public static JObject SetAddressModelObject(AddressModel model)
        {
            JObject jObjectAddressModel = new JObject();
            JObject jObjectAddress = new JObject();
            try
            {
                // Display names such as CountryName, CityName, CountyName and DistrictName are not
                // sent; the server gets the ids and the free-text City.
                jObjectAddress.Add("Id", model.Id);
                jObjectAddress.Add("FirstName", model.FirstName);
                jObjectAddress.Add("LastName", model.LastName);
                jObjectAddress.Add("Email", model.Email);
                jObjectAddress.Add("Company", model.Company);
                jObjectAddress.Add("CountryId", model.CountryId);
                jObjectAddress.Add("StateProvinceId", model.StateProvinceId);
                jObjectAddress.Add("City", model.City);
                jObjectAddress.Add("Address1", model.Address1);
                jObjectAddress.Add("Address2", model.Address2);
                jObjectAddress.Add("ZipPostalCode", model.ZipPostalCode);
                jObjectAddress.Add("PhoneNumber", model.PhoneNumber);
                jObjectAddress.Add("FaxNumber", model.FaxNumber);
                jObjectAddress.Add("CountyId", model.CountyId);
                jObjectAddress.Add("DistrictId", model.DistrictId);
                jObjectAddress.Add("IdentityNumber", model.IdentityNumber);
                jObjectAddress.Add("TaxNumber", model.TaxNumber);
                jObjectAddress.Add("TaxOffice", model.TaxOffice);
                jObjectAddress.Add("Description", model.Description);
                jObjectAddress.Add("IsDeliveryAddress", model.IsDeliveryAddress);
                jObjectAddress.Add("IsBillingAddress", model.IsBillingAddress);
                jObjectAddress.Add("BillingAddressType", model.BillingAddressType);
                jObjectAddressModel.Add("Address", jObjectAddress);
            }
            catch (Exception)
            {

            }

            return jObjectAddressModel;
        }

        /// <summary>
        /// Same layout as GetBillingAddress, but with no phone-code line: "A\nD, C\nS / K" for the
        /// Default example.
        /// </summary>
        public static string GetShippingAddress(AddressModel shippingAddress)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(shippingAddress.Address1);

            if (!string.IsNullOrEmpty(shippingAddress.DistrictName) && !string.IsNullOrEmpty(shippingAddress.CountyName))
            {
                stringBuilder.Append("\n" + shippingAddress.DistrictName + ", " + shippingAddress.CountyName);
            }

            switch (App.AppCustomer)
            {
                case ValdelorMobileEtailerCustomerEnum.Default:
                case ValdelorMobileEtailerCustomerEnum.TeldeVio:
                case ValdelorMobileEtailerCustomerEnum.Ralderel:
                case ValdelorMobileEtailerCustomerEnum.Dornetec:
                case ValdelorMobileEtailerCustomerEnum.Zalmera:
                case ValdelorMobileEtailerCustomerEnum.Lornetia:
                    if (!string.IsNullOrEmpty(shippingAddress.FormattedStateProvinceName) && !string.IsNullOrEmpty(shippingAddress.CountryName))
                    {
                        stringBuilder.Append("\n" + shippingAddress.FormattedStateProvinceName + " / " + shippingAddress.CountryName);
                    }
                    break;
                case ValdelorMobileEtailerCustomerEnum.FenreVio:
                case ValdelorMobileEtailerCustomerEnum.DrabeNor:
                case ValdelorMobileEtailerCustomerEnum.EgyptTelleren:
                default:
                    break;
            }

            return stringBuilder.ToString();
        }
    }
}
