/*
 * Flat boolean flags and integer limits for the registration form.
 */
namespace Valdelor.Etailer.Models
{
    /// <summary>
    /// The server's switches for the registration form: which fields show, which are required.
    /// </summary>
    public class CustomerSettingsModel
    {
        /// <summary>
        /// Each Enabled and Required pair is independent, so nothing here stops Required being true
        /// while Enabled is false. Each flag is false until it is set.
        /// </summary>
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
        /// <summary>
        /// Date of birth, gender and privacy policy acceptance have only an Enabled flag, with no
        /// Required counterpart.
        /// </summary>
        public bool DateOfBirthEnabled { get; set; }
        public bool GenderEnabled { get; set; }
        public bool AcceptPrivacyPolicyEnabled { get; set; }
        /// <summary>
        /// Like the two loyalty card digit bounds below, this stays 0 when the response does not
        /// set it.
        /// </summary>
        public int PasswordMinLength { get; set; }
        public int OBLoyaltyCardDigitMin { get; set; }
        public int OBLoyaltyCardDigitMax { get; set; }
    }
}
