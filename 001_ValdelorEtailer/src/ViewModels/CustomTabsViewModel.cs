/*
 * Holds the selected tab as an integer position that starts at 1. PropertyChanged is raised only
 * when the position actually changes, and the command turns a tab's string parameter into that
 * position.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    public class CustomTabsViewModel : INotifyPropertyChanged
    {
        public int _positionSelected = 1;
        public int PositionSelected
        {
            get
            {
                return _positionSelected;
            }
            set
            {
                if (_positionSelected != value)
                {
                    _positionSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PositionSelected"));
                }
            }
        }
        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public ICommand SelectItemCommand => new Command<string>((param) =>
            {
                // A parameter of "3" selects position 3. int.Parse throws on text that is not a
                // whole number, such as "two".
                PositionSelected = int.Parse(param);
            });

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
