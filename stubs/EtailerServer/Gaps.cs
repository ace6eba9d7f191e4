// Stands in for 001 model types that 001 does not have yet; each copy drops out of the build once Models/<Type>.cs exists.
namespace Valdelor.Etailer.Models
{
#if GAP_CustomerSettingsModel
    public class CustomerSettingsModel
    {
        public bool UserNameEnabled { get; set; }
        public bool AllowUsersToChangeUsernames { get; set; }
        public bool CompanyEnabled { get; set; }
        public bool CompanyRequired { get; set; }
        public bool PhoneEnabled { get; set; }
        public bool PhoneRequired { get; set; }
        public bool FaxEnabled { get; set; }
        public bool FaxRequired { get; set; }
        public bool EducationStatusEnabled { get; set; }
        public bool EducationStatusRequired { get; set; }
        public bool JobEnabled { get; set; }
        public bool JobRequired { get; set; }
        public bool MaritalStatusEnabled { get; set; }
        public bool MaritalStatusRequired { get; set; }
        public bool PlaceOfBirthEnabled { get; set; }
        public bool PlaceOfBirthRequired { get; set; }
        public bool OBEnableLoyaltyCard { get; set; }
        public bool DateOfBirthEnabled { get; set; }
        public bool GenderEnabled { get; set; }
        public bool AcceptPrivacyPolicyEnabled { get; set; }
        public int PasswordMinLength { get; set; }
        public int OBLoyaltyCardDigitMin { get; set; }
        public int OBLoyaltyCardDigitMax { get; set; }
    }
#endif
#if GAP_GdprConsentsModel
    public class GdprConsentsModel
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public bool IsRequired { get; set; }
        public string RequiredMessage { get; set; }
        public bool Accepted { get; set; }
    }
#endif
#if GAP_LanguageModel
    public class LanguageModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string LanguageCulture { get; set; }
    }
#endif
#if GAP_DeliveryZoneModel
    public class DeliveryZoneModel : ContactFormModel
    {
        public bool WillBeListedOnContactForm { get; set; }
        public bool IsCurrentZone { get; set; }
    }
#endif
}
