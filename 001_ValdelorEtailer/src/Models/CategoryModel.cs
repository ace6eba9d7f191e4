/*
 * A category with a parent id, image, description text and description images, for display in
 * selectable lists. IsSelected is the only property that raises PropertyChanged. This lets a bound
 * list update its highlight without reloading, while the other properties are plain and do not
 * notify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Valdelor.Etailer.Models
{
    public class CategoryModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsSelected; setting it directly would skip the change event.
        /// </summary>
        private bool isSelected;

        public int Id { get; set; }
        public int ParentId { get; set; }

        public String ImageUrl { get; set; }

        public String Name { get; set; }

        public string CategoryDescription { get; set; }

        public List<string> CategoryDescriptionImages { get; set; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
               // The event fires only on a real change, so setting the same value twice notifies
               // once.
               if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
