/*
 * A selectable cancel reason with an Id, a Name and a public field that defaults to false and
 * marks whether a description must be entered.
 */
namespace Valdelor.Etailer.Models
{
    public class CancelReason
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsDescriptionRequired = false;
    }
}
