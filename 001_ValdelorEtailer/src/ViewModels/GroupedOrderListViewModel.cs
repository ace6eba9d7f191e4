/*
 * Groups order records by the year and month of CreatedOn into OrderGroup objects and exposes them
 * as Orders for a grouped list. Grouping happens once, in the constructor. MainSource keeps the
 * groups, and Orders is a new ObservableCollection built from it whose assignment raises
 * PropertyChanged. A counting command writes a numbered message about SelectedOrder and then
 * advances its counter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Valdelor.Etailer.Models;
using Xamarin.Forms;

namespace Valdelor.Etailer.ViewModels
{
    public class GroupedOrderListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The groups built at construction; Orders holds the same group objects in the same order.
        /// </summary>
        readonly IList<OrderGroup> MainSource;
        public ObservableCollection<OrderGroup> Orders
        {
            get
            {
                return _Orders;
            }
            set
            {
                // Compares references, so re-assigning the same collection raises no notification.
                if (_Orders != value)
                {
                    _Orders = value;
                    NotifyPropertyChanged(nameof(Orders));
                }
            }
        }


        public IList<OrderGroup> EmptyOrders { get; private set; }

		public ObservableCollection<OrderGroup> _Orders { get; private set; } = new ObservableCollection<OrderGroup>();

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
        /// Starts at 1 and is used in the message before being incremented.
        /// </summary>
        int selectionCount = 1;
        public ICommand CountingSelectionChangedCommand => new Command(CountingSelectionChanged);



        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public GroupedOrderListViewModel(List<OrderListModel> list)
        {
            MainSource = new List<OrderGroup>();
            CreateCollection(list);
        }

        internal void UpdateCompletedStatusById(int id, bool completed)
        {
        }

        void CreateCollection(List<OrderListModel> list)
        {
            // The key holds both year and month, so the same month in two different years forms
            // two groups. GroupBy yields the groups in the order in which each key first appears
            // in the input. Orders inside a group keep their input order.
            foreach (var item in list.GroupBy(o => new { o.CreatedOn.Year, o.CreatedOn.Month })
                     .Select(y => new OrderGroup(y.Key.Year, y.Key.Month, y.ToList())))
            {
                MainSource.Add(item);
            }




            // Built after all groups are added, so the single assignment raises one notification
            // for the complete set.
            Orders = new ObservableCollection<OrderGroup>(MainSource);
        }


        void CountingSelectionChanged()
        {
            // For example, the second call yields "Selection 2: " followed by SelectedOrder.Id.
            SelectedOrderMessage = string.Format("Selection {0}: {1}", selectionCount, SelectedOrder.Id);
            NotifyPropertyChanged(nameof(SelectedOrderMessage));
            selectionCount++;
        }
    }
}
