/*
 * Response that identifies a checked user by numeric id, name, surname and phone, plus the
 * inherited status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class CheckUserResponseModel : BaseResponInfoModel
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Phone { get; set; }
    }
}
