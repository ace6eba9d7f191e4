/*
 * Holds order records in a flat list, Orders, built once in the constructor from a copy of the
 * input, with no filtering or grouping. Assigning Orders raises PropertyChanged only when a
 * different collection object is assigned. A counting command writes "Selection n: Id" for
 * SelectedOrder and then increments n.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Valdelor.Etailer.Models;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    public class OrderListViewModel :INotifyPropertyChanged
    {
        /// <summary>
        /// A private copy of the input list. Later changes to the caller's list do not reach
        /// Orders.
        /// </summary>
        readonly IList<OrderListModel> MainSource;
        public ObservableCollection<OrderListModel> Orders
        {
            get
            {
                return _Orders;
            }
            set
            {
                if (_Orders != value)
                {
                    _Orders = value;
                    NotifyPropertyChanged(nameof(Orders));
                }
            }
        }


        public IList<OrderListModel> EmptyOrders { get; private set; }

        /// <summary>
        /// Backing collection for Orders. It starts empty and is replaced in the constructor.
        /// </summary>
        public ObservableCollection<OrderListModel> _Orders { get; private set; } = new ObservableCollection<OrderListModel>();

        OrderListModel selectedOrder;
        public OrderListModel SelectedOrder
        {
            get => selectedOrder;
            set
            {
                if (selectedOrder != value)
                {
                    selectedOrder = value;
                }
            }
        }

        ObservableCollection<object> selectedOrders;
        public ObservableCollection<object> SelectedOrders
        {
            get { return selectedOrders; }
            set
            {
                if (selectedOrders != value)
                {
                    selectedOrders = value;
                }
            }
        }

        public string SelectedOrderMessage { get; private set; }

        /// <summary>
        /// Starts at 1, so the first message reads "Selection 1: ...".
        /// </summary>
        int selectionCount = 1;
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);



        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public OrderListViewModel(List<OrderListModel> list)
        {
            MainSource = new List<OrderListModel>();
            CreateCollection(list);
        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        void CreateCollection(List<OrderListModel> list)
        {
            foreach (var item in list)
            {
                // Items are copied in input order, with duplicates kept as given.
                MainSource.Add(item);
            }


            // A single assignment after the loop raises one notification for the full list.
            Orders = new ObservableCollection<OrderListModel>(MainSource);
        }


        void CountingSelectionChanged()
        {
            // For example, the third call gives "Selection 3: " followed by SelectedOrder.Id, and
            // the counter then becomes 4.
            SelectedOrderMessage = string.Format("Selection {0}: {1}", selectionCount, SelectedOrder.Id);
            NotifyPropertyChanged(nameof(SelectedOrderMessage));
            selectionCount++;
        }
    }
}
