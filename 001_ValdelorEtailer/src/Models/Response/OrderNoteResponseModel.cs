/*
 * Response carrying the note text of an order, plus the inherited status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class OrderNoteResponseModel : BaseResponInfoModel
    {
        public string OrderNote { get; set; }
    }
}
