/*
 * Card form state that raises PropertyChanged on every assignment, even when the value does not
 * change. A CardCvv change also notifies SecureCardCvv, so the starred copy refreshes with it.
 */
using System.ComponentModel;

namespace Valdelor.Etailer.ViewModel
{
    /// <summary>
    /// Backing state for the card forms and the card drawn above them; SecureCardCvv shows the
    /// security code as stars.
    /// </summary>
    public class CreditCardPageViewModel : INotifyPropertyChanged
    {
        private string _cardName, _cardUser, _cardNumber, _cardExpirationDate, _cardCvv;

        public string CardName { get => _cardName; set { _cardName = value; OnPropertyChanged(nameof(CardName)); } }
        public string CardUser { get => _cardUser; set { _cardUser = value; OnPropertyChanged(nameof(CardUser)); } }
        public string CardNumber { get => _cardNumber; set { _cardNumber = value; OnPropertyChanged(nameof(CardNumber)); } }
        public string CardExpirationDate { get => _cardExpirationDate; set { _cardExpirationDate = value; OnPropertyChanged(nameof(CardExpirationDate)); } }
        public string CardCvv
        {
            get => _cardCvv;
            set
            {
                _cardCvv = value;
                OnPropertyChanged(nameof(CardCvv));
                // Without this second notification, a view bound to the starred value would keep
                // the old length.
                OnPropertyChanged(nameof(SecureCardCvv));
            }
        }
        /// <summary>
        /// Built from the stored code's length: "123" gives "***", and null gives an empty string.
        /// </summary>
        public string SecureCardCvv => new string('*', _cardCvv?.Length ?? 0);

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// It is virtual, so a subclass can add work to each change. The null-conditional call
        /// skips raising the event when nothing has subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
