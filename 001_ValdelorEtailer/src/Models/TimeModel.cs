/*
 * One delivery day with its hours. Day, Month and Expression are taken from the Date text on each
 * read, so they follow any change to Date. Setters on these and on Counter ignore the value, and
 * only Selected raises a change event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Valdelor.Etailer.Models
{
    public class TimeModel : INotifyPropertyChanged
    {
        private bool isSelected;
        public int Id { get; set; }
        public string Date { get; set; }
        public List<HourModel> Hours { get; set; }

        /// <summary>
        /// Always returns 4; assignments are discarded.
        /// </summary>
        public int Counter { get => 4; set { } }

        /// <summary>
        /// Trims Date and splits on single spaces, so " 12 March Monday " gives Day "12" and Month
        /// "March". Double spaces produce empty tokens that shift these positions.
        /// </summary>
        public string Day { get => Date.TrimEnd().TrimStart().Split(' ')[0]; set { } }

        public string Month { get => Date.TrimEnd().TrimStart().Split(' ')[1]; set { } }

        /// <summary>
        /// Takes the last token, so the example above gives "Monday".
        /// </summary>
        public string Expression { get { var list = Date.TrimEnd().TrimStart().Split(' ');
                return list[list.Length - 1]; } set { } }
        /// <summary>
        /// Raises "Selected" only when the value changes.
        /// </summary>
        public bool Selected {  get { return isSelected; } set { if (isSelected!=value) { isSelected = value; OnPropertyChanged("Selected"); } } }

        #region INotifyPropertyChanged    
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
