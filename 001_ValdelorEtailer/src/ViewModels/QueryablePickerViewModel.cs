/*
 * Five view models back searchable Xamarin.Forms lists: payment methods, products, selectable base
 * items, shopping cart items and shopping list details. Each constructor copies the given list
 * into a private MainSource and shows it through a public ObservableCollection property. Setting
 * Filter, running PerformSearchCommand or calling PerformSearchOnTextChanged builds a new
 * collection from MainSource, keeping items whose name contains the query in any case, and assigns
 * it through the property so PropertyChanged fires. CountingSelectionChangedCommand writes a
 * numbered message about the current single selection. SelectableBaseItemViewModel also toggles
 * per-item Selected flags and can refill its list in place, and ProductListViewModel can swap one
 * product for a new instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Valdelor.Etailer.Models;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    /// <summary>
    /// Keeps the payment methods this device may offer in MainSource and shows a filtered copy in
    /// PaymentMethods.
    /// </summary>
    public class PaymentMethodViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Master list, filled once by CreateCollection. Every filter reads from it and never from
        /// PaymentMethods, so an empty query brings back every kept entry.
        /// </summary>
        readonly IList<PaymentMethodModel> MainSource;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name only when it is left out; every caller here passes
        /// nameof explicitly.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Public backing property with a private setter. It starts as an empty collection, so a
        /// binding never reads null before CreateCollection runs.
        /// </summary>
        public ObservableCollection<PaymentMethodModel> _PaymentMethods { get; private set; } = new ObservableCollection<PaymentMethodModel>();

        public ObservableCollection<PaymentMethodModel> PaymentMethods
        {
            get { return _PaymentMethods; }
            set
            {
                // This is a reference comparison. Each search builds a new collection, so every
                // search notifies, even when the items are unchanged.
                if (_PaymentMethods != value)
                {
                    _PaymentMethods = value;
                    NotifyPropertyChanged(nameof(PaymentMethods));
                }
            }
        }

        public IList<PaymentMethodModel> EmptyPaymentMethods { get; private set; }

        PaymentMethodModel selectedPaymentMethod;
        /// <summary>
        /// The setter stores the value without raising PropertyChanged, so a view bound to this
        /// property is not told of changes made in code. CountingSelectionChanged reads it.
        /// </summary>
        public PaymentMethodModel SelectedPaymentMethod
        {
            get
            {
                return selectedPaymentMethod;
            }
            set
            {
                if (selectedPaymentMethod != value)
                {
                    selectedPaymentMethod = value;
                }
            }
        }

        string _filter = null;
        /// <summary>
        /// Each set reruns the search, even with the same text. A null or empty value shows the
        /// full MainSource.
        /// </summary>
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> selectedPaymentMethods;
        /// <summary>
        /// Typed as object to suit multi-select bindings. It starts null here, unlike the one in
        /// SelectableBaseItemViewModel.
        /// </summary>
        public ObservableCollection<object> SelectedPaymentMethods
        {
            get
            {
                return selectedPaymentMethods;
            }
            set
            {
                if (selectedPaymentMethods != value)
                {
                    selectedPaymentMethods = value;
                }
            }
        }

        /// <summary>
        /// Auto property with no notifying setter. CountingSelectionChanged raises the change
        /// itself after writing it.
        /// </summary>
        public string SelectedPaymentMethodMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// Each read builds a new Command whose parameter is the query text. It gives the same list
        /// as the Filter setter but leaves _filter unchanged.
        /// </summary>
        public ICommand PerformSearchCommand
        {
            get
            {
                return new Command<string>((query) => PaymentMethods = new ObservableCollection<PaymentMethodModel>(FilterPayments(query)));
            }
        }

        /// <summary>
        /// Goes through the PaymentMethods setter rather than the backing property, so
        /// PropertyChanged is raised.
        /// </summary>
        public void PerformSearchOnTextChanged(string query)
        {
            PaymentMethods = new ObservableCollection<PaymentMethodModel>(FilterPayments(query));
        }

        public ICommand CountingSelectionChangedCommand
        {
            get
            {
                return new Command(CountingSelectionChanged);
            }
        }

        /// <summary>
        /// The first message reads "Selection 1: …", and the count then grows by one per command
        /// run.
        /// </summary>
        int selectionCount = 1;

        /// <summary>
        /// MainSource must exist before CreateCollection adds to it. The passed list is not kept,
        /// so later changes to it do not show here.
        /// </summary>
        public PaymentMethodViewModel(List<PaymentMethodModel> list)
        {
            MainSource = new List<PaymentMethodModel>();
            CreateCollection(list);

        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        /// <summary>
        /// The GarantiPay entry is kept only if its app is installed. Android checks
        /// GarantiPayPackageName and every other platform checks GarantiPayPackageNameIOS. Other
        /// items are added unconditionally, in input order. Example: input [card, GarantiPay,
        /// transfer] on Android without the app gives [card, transfer].
        /// </summary>
        void CreateCollection(List<PaymentMethodModel> list)
        {
            foreach (var item in list)
            {
                // string.Equals here is ordinal and case-sensitive, so a name differing only in
                // case goes down the unconditional branch.
                if (string.Equals(item.PaymentMethodSystemName, PaymentMethodModel.GarantiPayMethodName))
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        if (Helpers.Utils.checkAppIsInstalled(PaymentMethodModel.GarantiPayPackageName))
                        {
                            MainSource.Add(item);
                        }
                    }
                    else
                    {
                        if (Helpers.Utils.checkAppIsInstalled(PaymentMethodModel.GarantiPayPackageNameIOS))
                        {
                            MainSource.Add(item);
                        }
                    }
                }
                else
                {
                    MainSource.Add(item);
                }
            }
            // The initial display is the full kept list, assigned through the property so bound
            // views refresh.
            PaymentMethods = new ObservableCollection<PaymentMethodModel>(MainSource);
        }

        /// <summary>
        /// A null or empty filter becomes "", and Contains("") is true for every item, so the whole
        /// MainSource comes back. Both sides are lowercased, so "visa" matches "VISA Card". Each
        /// item's Name must be non-null, or ToLower throws.
        /// </summary>
        List<PaymentMethodModel> FilterPayments(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            return MainSource.Where(item => item.Name.ToLower().Contains(filter.ToLower())).ToList();
        }

        /// <summary>
        /// Reads SelectedPaymentMethod without a null check, so it expects a selection to exist
        /// when the command runs. Its PaymentMethodSystemName goes into the message.
        /// </summary>
        void CountingSelectionChanged()
        {
            // Update message on SelectionChanged event
            SelectedPaymentMethodMessage = $"Selection {selectionCount}: {SelectedPaymentMethod.PaymentMethodSystemName}";
            // Raised by hand because the message's auto property does not notify on its own.
            NotifyPropertyChanged(nameof(SelectedPaymentMethodMessage));
            selectionCount++;
        }
    }




    /// <summary>
    /// Same search pattern as PaymentMethodViewModel but with no platform filtering. It adds
    /// OverrideProduct to swap a product for a new instance.
    /// </summary>
    public class ProductListViewModel : INotifyPropertyChanged
    {
        readonly IList<ProductModel> MainSource;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<ProductModel> _Products { get; private set; } = new ObservableCollection<ProductModel>();

        public ObservableCollection<ProductModel> Products
        {
            get { return _Products; }
            set
            {
                if (_Products != value)
                {
                    _Products = value;
                    NotifyPropertyChanged(nameof(Products));
                }
            }
        }

        /// <summary>
        /// Typed as SliderModel, like SelectedProduct below, not as ProductModel.
        /// </summary>
        public IList<SliderModel> EmptyProducts { get; private set; }

        SliderModel selectedProduct;
        /// <summary>
        /// Holds a SliderModel. CountingSelectionChanged reads its Id, and the setter raises no
        /// PropertyChanged.
        /// </summary>
        public SliderModel SelectedProduct
        {
            get
            {
                return selectedProduct;
            }
            set
            {
                if (selectedProduct != value)
                {
                    selectedProduct = value;
                }
            }
        }

        string _filter = null;
        /// <summary>
        /// Each set rebuilds Products from MainSource through PerformSearchOnTextChanged.
        /// </summary>
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> selectedProducts;
        public ObservableCollection<object> SelectedProducts
        {
            get
            {
                return selectedProducts;
            }
            set
            {
                if (selectedProducts != value)
                {
                    selectedProducts = value;
                }
            }
        }

        public string SelectedProductMessage
        {
            get;
            private set;
        }

        public ICommand PerformSearchCommand
        {
            get
            {
                // Each read builds a new command. It does the same filtering as
                // PerformSearchOnTextChanged without storing the query in _filter.
                return new Command<string>((query) => Products = new ObservableCollection<ProductModel>(FilterItems(query)));
            }
        }

        public void PerformSearchOnTextChanged(string query)
        {
            Products = new ObservableCollection<ProductModel>(FilterItems(query));
        }

        public ICommand CountingSelectionChangedCommand
        {
            get
            {
                return new Command(CountingSelectionChanged);
            }
        }

        int selectionCount = 1;

        /// <summary>
        /// The input list is copied item by item, so the caller's list and MainSource stay separate
        /// lists holding the same instances.
        /// </summary>
        public ProductListViewModel(List<ProductModel> list)
        {
            MainSource = new List<ProductModel>();
            CreateCollection(list);

        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        /// <summary>
        /// Copies every item in order, then shows them all.
        /// </summary>
        void CreateCollection(List<ProductModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }
            Products = new ObservableCollection<ProductModel>(MainSource);
        }

        /// <summary>
        /// Null or empty means match all. Otherwise the match is a case-insensitive substring test
        /// on Name against MainSource.
        /// </summary>
        List<ProductModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            return MainSource.Where(item => item.Name.ToLower().Contains(filter.ToLower())).ToList();
        }

        /// <summary>
        /// Expects SelectedProduct to be set, since its Id is read directly.
        /// </summary>
        void CountingSelectionChanged()
        {
            // Update message on SelectionChanged event
            SelectedProductMessage = $"Selection {selectionCount}: {SelectedProduct.Id}";
            NotifyPropertyChanged(nameof(SelectedProductMessage));
            selectionCount++;
        }

        /// <summary>
        /// Replaces the displayed product that has arg's Id and returns its index in Products, or
        /// -1. Example: Products [A(1), B(2), C(3)] with arg Id 2 gives index 1 and Products [A,
        /// arg, C], and B's slot in MainSource also becomes arg. If no displayed item matches, prd
        /// is null, IndexOf gives -1, and RemoveAt throws. The exception is caught and -1 is
        /// returned, leaving MainSource unchanged.
        /// </summary>
        internal int OverrideProduct(ProductModel arg)
        {
            var replaceIndex = -1;
            try
            {
                // Only the displayed Products list is searched. MainSource gets the same
                // replacement, so the next filter rebuilds Products with the new instance.
                var prd = Products.FirstOrDefault(x => x.Id == arg.Id);
                // The index is taken from the displayed, possibly filtered list. It is not the
                // product's position in MainSource.
                replaceIndex = Products.IndexOf(prd);
                // Removing and then inserting at the same index keeps the row's position. The
                // collection raises a remove event followed by an add event.
                Products.RemoveAt(replaceIndex);
                Products.Insert(replaceIndex, arg);
                // Looks up prd itself in MainSource. This works because Products is built from the
                // same instances that MainSource holds.
                var sourceIndex = MainSource.IndexOf(prd);
                if (sourceIndex >= 0)
                {
                    MainSource[sourceIndex] = arg;
                }
            }
            catch { }
            return replaceIndex;
        }
    }

    /// <summary>
    /// Adds per-item Selected flags to the search pattern, along with Search, which refills
    /// BaseItems in place from a list the caller supplies.
    /// </summary>
    public class SelectableBaseItemViewModel : INotifyPropertyChanged
    {
        readonly IList<SelectableBaseItemModel> MainSource;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<SelectableBaseItemModel> _BaseItems { get; private set; } = new ObservableCollection<SelectableBaseItemModel>();

        public ObservableCollection<SelectableBaseItemModel> BaseItems
        {
            get { return _BaseItems; }
            set
            {
                if (_BaseItems != value)
                {
                    _BaseItems = value;
                    NotifyPropertyChanged(nameof(BaseItems));
                }
            }
        }

        public IList<SelectableBaseItemModel> EmptyBaseItems { get; private set; }

        SelectableBaseItemModel selectedBaseItem;
        public SelectableBaseItemModel SelectedBaseItem
        {
            get
            {
                return selectedBaseItem;
            }
            set
            {
                if (selectedBaseItem != value)
                {
                    selectedBaseItem = value;
                }
            }
        }

        string _filter = null;
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        /// <summary>
        /// Starts as an empty collection, so bindings read an empty selection rather than null.
        /// </summary>
        ObservableCollection<object> selectedBaseItems = new ObservableCollection<object>();
        public ObservableCollection<object> SelectedBaseItems
        {
            get
            {
                return selectedBaseItems;
            }
            set
            {
                if (selectedBaseItems != value)
                {
                    selectedBaseItems = value;
                }
            }
        }

        public string SelectedBaseItemMessage
        {
            get;
            private set;
        }

        public ICommand PerformSearchCommand
        {
            get
            {
                // Replaces BaseItems with a new collection. Selected flags live on the items, so
                // they survive refiltering.
                return new Command<string>((query) => BaseItems = new ObservableCollection<SelectableBaseItemModel>(FilterItems(query)));
            }
        }

        public void PerformSearchOnTextChanged(string query)
        {
            BaseItems = new ObservableCollection<SelectableBaseItemModel>(FilterItems(query));
        }

        public ICommand CountingSelectionChangedCommand
        {
            get
            {
                return new Command(CountingSelectionChanged);
            }
        }

        int selectionCount = 1;

        /// <summary>
        /// Copies the input into MainSource and shows every item.
        /// </summary>
        public SelectableBaseItemViewModel(List<SelectableBaseItemModel> list)
        {
            MainSource = new List<SelectableBaseItemModel>();
            CreateCollection(list);

        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        void CreateCollection(List<SelectableBaseItemModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }
            BaseItems = new ObservableCollection<SelectableBaseItemModel>(MainSource);
        }

        /// <summary>
        /// Null or empty shows everything. Otherwise the match is a case-insensitive substring test
        /// on Name, with no character normalisation, unlike Search.
        /// </summary>
        List<SelectableBaseItemModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            return MainSource.Where(item => item.Name.ToLower().Contains(filter.ToLower())).ToList();
        }

        /// <summary>
        /// Flips Selected on the displayed item whose Id matches. Only BaseItems is searched, so
        /// the item must be visible. Otherwise FirstOrDefault gives null and the next line throws.
        /// </summary>
        internal void UpdateSelected(SelectableBaseItemModel selectedItem)
        {
            var item = BaseItems.FirstOrDefault(c => c.Id == selectedItem.Id);
            item.Selected = !item.Selected;
            // The event is raised on this view model with the name "Selected", which is not a
            // property of the view model.
            NotifyPropertyChanged(nameof(SelectableBaseItemModel.Selected));
        }

        /// <summary>
        /// Same toggle, matched by Id alone. An Id not currently displayed gives null and throws.
        /// </summary>
        internal void UpdateSelected(int selectedItemId)
        {
            var item = BaseItems.FirstOrDefault(c => c.Id == selectedItemId);
            item.Selected = !item.Selected;
            NotifyPropertyChanged(nameof(SelectableBaseItemModel.Selected));
        }


        /// <summary>
        /// Reads MainSource, so items hidden by the current filter still count. Example: select A,
        /// then filter to show only B, and this still returns [A].
        /// </summary>
        internal List<SelectableBaseItemModel> GetSelectedItems()
        {
            return MainSource.Where(cc => cc.Selected).ToList();
        }

        /// <summary>
        /// Only the items shown in BaseItems are changed. ToList takes a snapshot so ForEach can be
        /// used.
        /// </summary>
        internal void SelectAll()
        {
            BaseItems.ToList().ForEach(cc => cc.Selected = true);
            NotifyPropertyChanged(nameof(SelectableBaseItemModel.Selected));
        }

        /// <summary>
        /// Clears flags only on the displayed items. Hidden items keep their Selected state.
        /// </summary>
        internal void ClearSelected()
        {
            BaseItems.ToList().ForEach(cc => cc.Selected = false);
            NotifyPropertyChanged(nameof(SelectableBaseItemModel.Selected));
        }


        /// <summary>
        /// Expects SelectedBaseItem to be set, since its Id is read directly.
        /// </summary>
        void CountingSelectionChanged()
        {
            // Update message on SelectionChanged event
            SelectedBaseItemMessage = $"Selection {selectionCount}: {SelectedBaseItem.Id}";
            NotifyPropertyChanged(nameof(SelectedBaseItemMessage));
            selectionCount++;
        }

        /// <summary>
        /// Empties the existing BaseItems and refills it, so the collection object stays the same
        /// and only item events fire, with no PropertyChanged for BaseItems. Candidates come from
        /// sortedList, not MainSource, in that list's order. Both Name and keyword are lowercased
        /// and passed through NormalizeCharacters, and keyword must be non-null.
        /// </summary>
        internal void Search(string keyword,List<SelectableBaseItemModel> sortedList)
        {
            BaseItems.Clear();

            // An empty keyword matches every item, so sortedList is copied across whole.
            sortedList.Where(c => Helpers.Utils.NormalizeCharacters(c.Name.ToLower()).Contains(Helpers.Utils.NormalizeCharacters(keyword.ToLower()))).ToList().ForEach(c =>
            {

                BaseItems.Add(c);
            });

        }
    }


    /// <summary>
    /// Has no access modifier, so it is internal to the assembly. Its commands are MvvmHelpers
    /// commands rather than Xamarin.Forms Command.
    /// </summary>
    class ShoppingCartItemViewModel : INotifyPropertyChanged
    {
        readonly IList<ShoppingCartItemModel> MainSource;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<ShoppingCartItemModel> _ShoppingCartItems { get; private set; } = new ObservableCollection<ShoppingCartItemModel>();

        public ObservableCollection<ShoppingCartItemModel> ShoppingCartItems
        {
            get { return _ShoppingCartItems; }
            set
            {
                if (_ShoppingCartItems != value)
                {
                    _ShoppingCartItems = value;
                    NotifyPropertyChanged(nameof(ShoppingCartItems));
                }
            }
        }

        public IList<ShoppingCartItemModel> EmptyShoppingCartItems { get; private set; }

        ShoppingCartItemModel selectedShoppingCartItem;
        public ShoppingCartItemModel SelectedShoppingCartItem
        {
            get
            {
                return selectedShoppingCartItem;
            }
            set
            {
                if (selectedShoppingCartItem != value)
                {
                    selectedShoppingCartItem = value;
                }
            }
        }

        string _filter = null;
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> selectedShoppingCartItems;
        public ObservableCollection<object> SelectedShoppingCartItems
        {
            get
            {
                return selectedShoppingCartItems;
            }
            set
            {
                if (selectedShoppingCartItems != value)
                {
                    selectedShoppingCartItems = value;
                }
            }
        }

        /// <summary>
        /// Keeps the name SelectedBaseItemMessage even though it describes the shopping cart
        /// selection.
        /// </summary>
        public string SelectedBaseItemMessage
        {
            get;
            private set;
        }

        public ICommand PerformSearchCommand
        {
            get
            {
                // Each read builds a new MvvmHelpers command that replaces ShoppingCartItems with
                // the filtered list.
                return new MvvmHelpers.Commands.Command<string>((query) => ShoppingCartItems = new ObservableCollection<ShoppingCartItemModel>(FilterItems(query)));
            }
        }

        public void PerformSearchOnTextChanged(string query)
        {
            ShoppingCartItems = new ObservableCollection<ShoppingCartItemModel>(FilterItems(query));
        }

        public ICommand CountingSelectionChangedCommand
        {
            get
            {
                return new MvvmHelpers.Commands.Command(CountingSelectionChanged);
            }
        }

        int selectionCount = 1;

        /// <summary>
        /// Copies the input into MainSource and shows every item.
        /// </summary>
        public ShoppingCartItemViewModel(List<ShoppingCartItemModel> list)
        {
            MainSource = new List<ShoppingCartItemModel>();
            CreateCollection(list);

        }

        void CreateCollection(List<ShoppingCartItemModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }
            ShoppingCartItems = new ObservableCollection<ShoppingCartItemModel>(MainSource);
        }

        /// <summary>
        /// Matches on ProductName rather than Name. Null or empty shows all.
        /// </summary>
        List<ShoppingCartItemModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            return MainSource.Where(item => item.ProductName.ToLower().Contains(filter.ToLower())).ToList();
        }



        /// <summary>
        /// Expects SelectedShoppingCartItem to be set, since its Id is read directly.
        /// </summary>
        void CountingSelectionChanged()
        {
            // Update message on SelectionChanged event
            SelectedBaseItemMessage = $"Selection {selectionCount}: {SelectedShoppingCartItem.Id}";
            NotifyPropertyChanged(nameof(SelectedBaseItemMessage));
            selectionCount++;
        }

        public void UpdateSelection(ShoppingCartItemModel item)
        {

        }
    }

    /// <summary>
    /// Its lists hold ShoppingListDetailModel, but the single selection and
    /// EmptyShoppingListProducts are typed ShoppingListModel.
    /// </summary>
    class ShoppingListProductViewModel : INotifyPropertyChanged
    {
        readonly IList<ShoppingListDetailModel> MainSource;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<ShoppingListDetailModel> _ShoppingListProducts { get; private set; } = new ObservableCollection<ShoppingListDetailModel>();

        public ObservableCollection<ShoppingListDetailModel> ShoppingListProducts
        {
            get { return _ShoppingListProducts; }
            set
            {
                if (_ShoppingListProducts != value)
                {
                    _ShoppingListProducts = value;
                    NotifyPropertyChanged(nameof(ShoppingListProducts));
                }
            }
        }

        public IList<ShoppingListModel> EmptyShoppingListProducts { get; private set; }

        ShoppingListModel selectedShoppingListProduct;
        /// <summary>
        /// Typed ShoppingListModel. CountingSelectionChanged reads its Id, and the setter raises no
        /// PropertyChanged.
        /// </summary>
        public ShoppingListModel SelectedShoppingListProduct
        {
            get
            {
                return selectedShoppingListProduct;
            }
            set
            {
                if (selectedShoppingListProduct != value)
                {
                    selectedShoppingListProduct = value;
                }
            }
        }

        string _filter = null;
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                PerformSearchOnTextChanged(_filter);
            }
        }

        ObservableCollection<object> selectedShoppingListProducts;
        public ObservableCollection<object> SelectedShoppingListProducts
        {
            get
            {
                return selectedShoppingListProducts;
            }
            set
            {
                if (selectedShoppingListProducts != value)
                {
                    selectedShoppingListProducts = value;
                }
            }
        }

        public string SelectedShoppingListProductMessage
        {
            get;
            private set;
        }

        public ICommand PerformSearchCommand
        {
            get
            {
                // Builds a new collection per query, so every run raises PropertyChanged for
                // ShoppingListProducts.
                return new Command<string>((query) => ShoppingListProducts = new ObservableCollection<ShoppingListDetailModel>(FilterItems(query)));
            }
        }

        public void PerformSearchOnTextChanged(string query)
        {
            ShoppingListProducts = new ObservableCollection<ShoppingListDetailModel>(FilterItems(query));
        }

        public ICommand CountingSelectionChangedCommand
        {
            get
            {
                return new Command(CountingSelectionChanged);
            }
        }

        int selectionCount = 1;

        /// <summary>
        /// Copies the input into MainSource and shows every item.
        /// </summary>
        public ShoppingListProductViewModel(List<ShoppingListDetailModel> list)
        {
            MainSource = new List<ShoppingListDetailModel>();
            CreateCollection(list);

        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        void CreateCollection(List<ShoppingListDetailModel> list)
        {
            foreach (var item in list)
            {
                MainSource.Add(item);
            }
            ShoppingListProducts = new ObservableCollection<ShoppingListDetailModel>(MainSource);
        }

        /// <summary>
        /// Case-insensitive substring match on ProductName. Null or empty returns all of
        /// MainSource.
        /// </summary>
        List<ShoppingListDetailModel> FilterItems(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = string.Empty;
            }
            return MainSource.Where(item => item.ProductName.ToLower().Contains(filter.ToLower())).ToList();
        }

        /// <summary>
        /// Expects SelectedShoppingListProduct to be set before the command runs.
        /// </summary>
        void CountingSelectionChanged()
        {
            // Update message on SelectionChanged event
            SelectedShoppingListProductMessage = $"Selection {selectionCount}: {SelectedShoppingListProduct.Id}";
            NotifyPropertyChanged(nameof(SelectedShoppingListProductMessage));
            selectionCount++;
        }
    }


}
