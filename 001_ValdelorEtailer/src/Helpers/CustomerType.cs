/*
 * Customer kinds; address page buttons pass their int values as CommandParameter.
 */
namespace Valdelor.Etailer.Helpers
{
    public enum CustomerType
    {
        Personal = 1,
        Organization = 2
    }
}
