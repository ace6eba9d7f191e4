/*
 * A customer profile with contact and address details, personal data, lookup lists for pickers,
 * and GDPR consents. SetUpdateCustomerObject copies part of it into {"CustomerInfo": {...}} for an
 * update request. The address, region, identity, tax and VAT fields are left out, and so are the
 * lookup lists. INotifyPropertyChanged is implemented, but none of the auto-properties here raise
 * the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valdelor.Etailer.Models
{
    public class CustomerModel : INotifyPropertyChanged
    {
        public CustomerModel()
        {
        }
        static long serialVersionUID => 1875695005465096746L;

        public int Id { get; set; }

        public String Username { get; set; }

        public String FirstName { get; set; }

        public String LastName { get; set; }

        public String Email { get; set; }

        public String Company { get; set; }

        public String Description { get; set; }

        public String AddressDescription1 { get; set; }

        public String AddressDescription2 { get; set; }

        /// <summary>
        /// The region ids are plain ints, so an unset value is 0 rather than null, unlike the
        /// nullable ids in AddressModel.
        /// </summary>
        public int CountryId { get; set; }

        public String CountryName { get; set; }

        public int CityId { get; set; }

        public String CityName { get; set; }

        public int CountyId { get; set; }

        public String CountyName { get; set; }

        public int DistrictId { get; set; }

        public String DistrictName { get; set; }

        public String ZipPostalCode { get; set; }

        public String Phone { get; set; }

        public String Fax { get; set; }

        public string IdentityNumber { get; set; }

        public string TaxNumber { get; set; }

        public string TaxOffice { get; set; }

        public int StateProvinceId { get; set; }

        public string StateProvinceName { get; set; }

        public string LoyaltyCardNumber { get; set; }

        public int MaritalStatus { get; set; }

        public string Job { get; set; }

        /// <summary>
        /// JobId is what the update payload sends, under the key "Job"; the Job string is not sent.
        /// </summary>
        public int JobId { get; set; }

        public int EducationStatus { get; set; }

        public int CustomerType { get; set; }

        public string Gender { get; set; }

        /// <summary>
        /// The birth date is split into three ints that are sent separately; an unset part is 0.
        /// </summary>
        public int DateOfBirthDay { get; set; }

        public int DateOfBirthMonth { get; set; }

        public int DateOfBirthYear { get; set; }

        public string Signature { get; set; }

        public string VatNumber { get; set; }

        public string VatNumberStatusNote { get; set; }

        public int BirthCountryId { get; set; }

        public bool ElitCustomer { get; set; }

        public bool Newsletter { get; set; }

        public bool UsernamesEnabled { get; set; }

        public int BirthCityId { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// These lists supply picker choices and are never copied into the update payload.
        /// </summary>
        public List<ComboLookupModel> AvailableCountries { get; set; }

        public List<ComboLookupModel> AvailableBirthCountries { get; set; }

        public List<ComboLookupModel> AvailableBirthCity { get; set; }

        public List<ComboLookupModel> AvailableCounties { get; set; }

        public List<ComboLookupModel> LoyalityCards { get; set; }

        public List<ComboLookupModel> AvailableDistricts { get; set; }

        public List<ComboLookupModel> AvailableMaritalStatuses { get; set; }

        public List<ComboLookupModel> AvailableJobs { get; set; }

        public List<ComboLookupModel> AvailableEducationStatuses { get; set; }

        public List<ComboLookupModel> AvailableCustomerTypes { get; set; }

        public List<ComboLookupModel> AvailableCities { get; set; }

        public List<ComboLookupModel> NavigationModel { get; set; }

        public List<ComboLookupModel> CustomProperties { get; set; }

        public List<GdprConsentsModel> GdprConsents { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Nothing here catches exceptions, so a null model throws straight to the caller, unlike
        /// AddressModel.SetAddressModelObject.
        /// </summary>
        public static JObject SetUpdateCustomerObject(CustomerModel model)
        {
            JObject jObjectCustomer = new JObject();
            JObject jObjectCustomerInfo = new JObject();
            jObjectCustomer.Add("BirthCityId", model.BirthCityId);
            jObjectCustomer.Add("BirthCountryId", model.BirthCountryId);
            jObjectCustomer.Add("CustomerType", model.CustomerType);
            jObjectCustomer.Add("DateOfBirthDay", model.DateOfBirthDay);
            jObjectCustomer.Add("DateOfBirthMonth", model.DateOfBirthMonth);
            jObjectCustomer.Add("DateOfBirthYear", model.DateOfBirthYear);
            jObjectCustomer.Add("EducationStatus", model.EducationStatus);
            jObjectCustomer.Add("Job", model.JobId);
            jObjectCustomer.Add("MaritalStatus", model.MaritalStatus);
            jObjectCustomer.Add("Company", model.Company);
            jObjectCustomer.Add("Fax", model.Fax);
            jObjectCustomer.Add("FirstName", model.FirstName);
            jObjectCustomer.Add("Gender", model.Gender);
            jObjectCustomer.Add("LastName", model.LastName);
            jObjectCustomer.Add("Phone", model.Phone);
            jObjectCustomer.Add("Username", model.Username);
            jObjectCustomer.Add("Email", model.Email);
            // The password is added as it is held in the model, with no encryption in this method.
            jObjectCustomer.Add("Password", model.Password);
            jObjectCustomer.Add("LoyaltyCardNumber", model.LoyaltyCardNumber);
 

            // The array is always added, and it stays empty when GdprConsents is null. Otherwise
            // it gets one element per consent, in list order, each copying Message, IsRequired,
            // RequiredMessage, Accepted and Id, so two consents give a two-element array.
            JArray jArray = new JArray();
            if(model.GdprConsents != null)
            {
                for (int i = 0; i < model.GdprConsents.Count; i++)
                {
                    JObject consentJObject = new JObject();
                    consentJObject.Add("Message", model.GdprConsents[i].Message);
                    consentJObject.Add("IsRequired", model.GdprConsents[i].IsRequired);
                    consentJObject.Add("RequiredMessage", model.GdprConsents[i].RequiredMessage);
                    consentJObject.Add("Accepted", model.GdprConsents[i].Accepted);
                    consentJObject.Add("Id", model.GdprConsents[i].Id);
                    jArray.Add(consentJObject);
                }
            }

            // Newsletter and GdprConsents are added after the loop, so they come after
            // LoyaltyCardNumber in the key order.
            jObjectCustomer.Add("Newsletter", model.Newsletter);
            jObjectCustomer.Add("GdprConsents", jArray);

            // The customer fields are nested under "CustomerInfo", and that wrapper is the object
            // returned.
            jObjectCustomerInfo.Add("CustomerInfo", jObjectCustomer);
           

            return jObjectCustomerInfo;
        }
    }
}
