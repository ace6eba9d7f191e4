namespace Valdelor.Etailer.Models
{
    /// <summary>
    /// A consent shown at registration; Accepted is written back by the row's check box.
    /// </summary>
    public class GdprConsentsModel
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public bool IsRequired { get; set; }
        public string RequiredMessage { get; set; }
        public bool Accepted { get; set; }
    }
}
