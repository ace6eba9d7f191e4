/*
 * Direction of a basket update: none, increase or decrease.
 */
namespace Valdelor.Etailer.Models
{
    public enum BasketUpdateModeEnum
    {
        None,
        Increase,
        Decrease
    }
}
