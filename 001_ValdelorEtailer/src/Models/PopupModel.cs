/*
 * A selectable popup row. IsSelected is its only notifying property, so a later change to Index or
 * Title does not update a bound view.
 */
using System.ComponentModel;

namespace Valdelor.Etailer.Models
{
    /// <summary>
    /// One row of AnimatedPopupView; IsSelected notifies so the check mark follows it.
    /// </summary>
    public class PopupModel : INotifyPropertyChanged
    {
        private bool isSelected;
        public int Index { get; set; }
        public string Title { get; set; }
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Assigning the current value again raises no event.
                if (isSelected != value)
                {
                    isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
