// Stands in for Google.Android.Material.BottomNavigation: the bottom tab bar, its menu and item views.
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { AddView(new BottomNavigationMenuView(context, Menu)); }
        public IMenu Menu { get; } = new TabMenu();

        class TabMenu : IMenu
        {
            readonly List<IMenuItem> items = new List<IMenuItem>();
            public int Size() => items.Count;
            public IMenuItem GetItem(int index) => items[index];
            /// <summary>
            /// Item ids here are the insertion index, whereas on Android, Add with only a title
            /// gives every item id 0.
            /// </summary>
            public IMenuItem Add(string title) { var item = new Item(items.Count, title); items.Add(item); return item; }
        }

        class Item : IMenuItem
        {
            public Item(int id, string title) { ItemId = id; TitleFormatted = new Java.Lang.String(title); }
            public int ItemId { get; }
            public Java.Lang.ICharSequence TitleFormatted { get; private set; }
            public IMenuItem SetTitle(string title) => SetTitle(new Java.Lang.String(title));
            public IMenuItem SetTitle(Java.Lang.ICharSequence title) { TitleFormatted = title; return this; }
        }
    }

    // One item view per menu item, in menu order.
    public class BottomNavigationMenuView : FrameLayout
    {
        readonly IMenu menu;
        internal BottomNavigationMenuView(Context context, IMenu menu) : base(context) { this.menu = menu; }
        public void BuildMenuView() { while (ChildCount > 0) RemoveView(GetChildAt(0)); for (int i = 0; i < menu.Size(); i++) AddView(new BottomNavigationItemView(Context, menu.GetItem(i))); }
    }

    public class BottomNavigationItemView : FrameLayout
    {
        readonly IMenuItem item;
        internal BottomNavigationItemView(Context context, IMenuItem item) : base(context) { this.item = item; }
        public IMenuItem ItemData => item;
        public void SetTitle(string title) => item.SetTitle(title);
    }
}
