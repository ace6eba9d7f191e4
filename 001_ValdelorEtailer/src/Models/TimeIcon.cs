/*
 * Bindable time option with image, description, value, text and title strings.
 */
using System.ComponentModel;

namespace Valdelor.Etailer.Models
{
    public class TimeIcon : INotifyPropertyChanged
    {
        public string Image { get; set; }

        public string Description { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }

        #region INotifyPropertyChanged    
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invokes the subscribed handlers only when at least one exists; none of the properties
        /// here call it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
