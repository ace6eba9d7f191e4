// Stands in for Xamarin.Forms.Platform.Android's Shell renderers: the bottom tab bar of a ShellItem and its appearance tracker.
using Android.Content;
using Google.Android.Material.BottomNavigation;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public interface IShellContext
    {
        Context AndroidContext { get; }
        Shell Shell { get; }
        IShellItemRenderer CreateShellItemRenderer(ShellItem shellItem);
        IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem);
    }

    public interface IShellItemRenderer
    {
        ShellItem ShellItem { get; set; }
    }

    public interface IShellBottomNavViewAppearanceTracker : System.IDisposable
    {
        void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance);
    }

    public class ShellRenderer : IShellContext
    {
        public ShellRenderer(Context context) { AndroidContext = context; }
        public Context AndroidContext { get; }
        public Shell Shell { get; private set; }
        public IShellItemRenderer CurrentRenderer { get; private set; }

        // What the platform does with the Shell: one item renderer for its current item.
        public void SetElement(Shell shell)
        {
            Shell = shell;
            CurrentRenderer = CreateShellItemRenderer(shell.CurrentItem);
            CurrentRenderer.ShellItem = shell.CurrentItem;
        }

        IShellItemRenderer IShellContext.CreateShellItemRenderer(ShellItem shellItem) => CreateShellItemRenderer(shellItem);
        IShellBottomNavViewAppearanceTracker IShellContext.CreateBottomNavViewAppearanceTracker(ShellItem shellItem) => CreateBottomNavViewAppearanceTracker(shellItem);
        protected virtual IShellItemRenderer CreateShellItemRenderer(ShellItem shellItem) => new ShellItemRenderer(this);
        protected virtual IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem) => new ShellBottomNavViewAppearanceTracker(this, shellItem);
    }

    public class ShellItemRenderer : IShellItemRenderer, IAppearanceObserver
    {
        ShellItem shellItem;
        IShellBottomNavViewAppearanceTracker tracker;
        public ShellItemRenderer(IShellContext shellContext) { ShellContext = shellContext; }
        protected IShellContext ShellContext { get; }
        public BottomNavigationView BottomView { get; private set; }

        // Setting the item builds its bottom tabs, one per ShellSection, and lets the appearance tracker style them.
        public ShellItem ShellItem
        {
            get => shellItem;
            set
            {
                shellItem = value;
                BottomView = new BottomNavigationView(ShellContext.AndroidContext);
                foreach (var section in value.Items) BottomView.Menu.Add(section.Title);
                ((BottomNavigationMenuView)BottomView.GetChildAt(0)).BuildMenuView();
                tracker = ShellContext.CreateBottomNavViewAppearanceTracker(value);
                ((IShellController)ShellContext.Shell).AddAppearanceObserver(this, value);
            }
        }

        void IAppearanceObserver.OnAppearanceChanged(ShellAppearance appearance) => tracker.SetAppearance(BottomView, appearance);

        // A tap on the bottom tab at index, as Android reports it.
        public void PerformTabTap(int index)
        {
            var section = ShellItem.Items[index];
            if (section == ShellItem.CurrentItem) OnTabReselected(section);
            else OnItemSelected(BottomView.Menu.GetItem(index));
        }

        protected virtual bool OnItemSelected(IMenuItem item)
        {
            ShellItem.CurrentItem = ShellItem.Items[item.ItemId];
            return true;
        }

        protected virtual void OnTabReselected(ShellSection shellSection) { }
    }

    public class ShellBottomNavViewAppearanceTracker : IShellBottomNavViewAppearanceTracker
    {
        public ShellBottomNavViewAppearanceTracker(IShellContext shellContext, ShellItem shellItem) { }
        /// <summary>
        /// SetAppearance does nothing in this stub. In Xamarin.Forms, the tracker applies the
        /// appearance's background and item colours to the bottom view.
        /// </summary>
        public virtual void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance) { }
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }
}
