/*
 * Extends BaseItemModel with an untyped Data payload and a Selected flag. Selected raises
 * PropertyChanged only when its value changes, so setting the same value twice notifies once.
 */
using System.ComponentModel;

namespace Valdelor.Etailer.Models
{
    public class SelectableBaseItemModel : BaseItemModel, INotifyPropertyChanged
    {
        public object Data { get; set; }

        private bool isSelected;
        public bool Selected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(Selected));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



    }
}
