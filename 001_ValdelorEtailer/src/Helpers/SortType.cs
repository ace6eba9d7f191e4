namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// Values are sent to the search as the sort order and equal SortHelper's ItemIds.
    /// </summary>
    public enum SortType
    {
        Position = 0,
        SortAZ = 5,
        SortZA = 6,
        SortPriceIncreasing = 10,
        SortPriceDecreasing = 11,
        CreatedOn = 15,
        DiscountDesc = 20
    }
}
