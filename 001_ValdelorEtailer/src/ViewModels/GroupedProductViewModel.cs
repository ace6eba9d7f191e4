/*
 * Builds one empty product group per category, keyed by category Id, and fills the groups later as
 * product lists arrive for each category. The constructor creates the groups in category order.
 * UpdateProductListByCategoryId finds the first group in Products whose CategoryId matches and
 * appends each product to it. Products itself is not replaced when products arrive; the matching
 * group is extended in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Valdelor.Etailer.Models;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    public class GroupedProductViewModel : INotifyPropertyChanged
    {
        readonly IList<ProductGroupModel> MainSource;
        public ObservableCollection<ProductGroupModel> Products
        {
            get
            {
                return _Products;
            }
            set
            {
                if (_Products != value)
                {
                    _Products = value;
                    NotifyPropertyChanged(nameof(Products));
                }
            }
        }

        public ObservableCollection<ProductGroupModel> _Products { get; set; } = new ObservableCollection<ProductGroupModel>();

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public GroupedProductViewModel(List<CategoryModel> categorylist)
        {
            MainSource = new List<ProductGroupModel>();
            CreateCollection(categorylist);
        }

        void CreateCollection(List<CategoryModel> categorylist)
        {
            foreach (var item in categorylist)
            {
                // Each group starts with its own empty collection, so every category has a group
                // before any products are loaded.
                MainSource.Add(new ProductGroupModel(item.Name, item.Id, new ObservableCollection<ProductModel>()));
            }

            Products = new ObservableCollection<ProductGroupModel>(MainSource);
        }


        public void UpdateProductListByCategoryId(int id, List<ProductModel> productList)
        {
            // Searches Products. It holds the same group objects as MainSource because Products
            // was built from it. With duplicate category Ids, only the first matching group
            // receives the products.
            var productGroup = Products.Where(c => c.CategoryId == id).FirstOrDefault();

            foreach (var item in productList)
            {
                // Products are added one at a time in list order, after any already in the group.
                productGroup.Add(item);
            }

            // Raises PropertyChanged with the method's own name, "UpdateProductListByCategoryId",
            // as the property name.
            NotifyPropertyChanged(nameof(UpdateProductListByCategoryId));
        }
    }
}
