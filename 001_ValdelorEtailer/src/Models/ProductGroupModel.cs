/*
 * Groups products under a category name and an optional id as an observable collection. It
 * re-exposes the collection's property-change notifications through a public event, and ToString
 * returns the category name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Valdelor.Etailer.Models
{
    public class ProductGroupModel : ObservableCollection<ProductModel>, INotifyPropertyChanged
    {
        public string CategoryName { get; private set; }
        public int CategoryId { get; private set; }

        /// <summary>
        /// This constructor leaves CategoryId at 0.
        /// </summary>
        public ProductGroupModel(string name, IList<ProductModel> products) : base(products)
        {
            CategoryName = name;
        }

        public ProductGroupModel(string name, int id, ObservableCollection<ProductModel> products) : base(products)
        {
            CategoryName = name;
            CategoryId = id;
        }

        public override string ToString()
        {
            return CategoryName;
        }

        #region Property Changed Methods
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no argument is
        /// passed.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The base call raises the collection's own notification; the public event is then
            // raised with the same arguments, so both sets of listeners see each change.
            PropertyChanged?.Invoke(this, e);
        }
        #endregion
    }

    public class ProductList
    {
        public string ProductImg { get; set; }
    }
}
