/*
 * Declares one private string field and no public members.
 */
namespace Valdelor.Etailer.Models
{
    public class OrderNoteModel
    {
        string OrderNote;
    }
}
