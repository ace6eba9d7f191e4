/*
 * Holds a phone number and a code entered on a page, and tells bound views each time either one is
 * set.
 */
using System.ComponentModel;

namespace Valdelor.Etailer.ViewModel
{
    public class PromotionCardPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string rather than null, so a view bound to CellPhone shows a blank
        /// field before anything is typed.
        /// </summary>
        private string _phoneNumber = string.Empty;
        public string CellPhone
        {
            get => _phoneNumber;
            set
            {
                // Raises the change on every assignment, even when the new value equals the old
                // one.
                _phoneNumber = value;
                OnPropertyChanged(nameof(CellPhone));
            }
        }

        private string _code = string.Empty;
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call does nothing, so setting a property
            // before any view binds is harmless.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }
    }
}
