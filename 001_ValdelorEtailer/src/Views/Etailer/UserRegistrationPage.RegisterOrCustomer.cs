/*
 * Adds a private two-value enum to the partial page class.
 */
using Xamarin.Forms;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class UserRegistrationPage : ContentPage
    {
        /// <summary>
        /// Register is 0, so an unset field of this type reads as Register.
        /// </summary>
        private enum RegisterOrCustomer { Register, Customer }
    }
}
