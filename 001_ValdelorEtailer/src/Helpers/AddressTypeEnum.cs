/*
 * Kinds of address; Undefined is the default value of zero.
 */
namespace Valdelor.Etailer.Helpers
{
    public enum AddressTypeEnum
    {
        Undefined,
        None,
        Delivery,
        Invoice
    }
}
