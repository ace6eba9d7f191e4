/*
 * Customizes the Shell's bottom navigation bar. On each appearance pass it subscribes to
 * "ChangeBadge" messages, shrinks tab titles to 11 sp when there are more than four tabs, and
 * blanks the third tab's title while a cart badge is shown. A "ChangeBadge" message carries three
 * strings: tab index, count and label. ChangeBadge uses them to inflate a badge layout and a title
 * layout into that tab, or to take them out again. The static AppShellWithCampaign.IsCartAdded
 * flag keeps the badge state, so a later appearance pass keeps the title hidden.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using Valdelor.Etailer;
using Plugin.CurrentActivity;
using MelnoBex.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MelnoBex.Droid.Renderers
{
    public class CustomShellBottomAppearance : ShellBottomNavViewAppearanceTracker
    {
        /// <summary>
        /// The menu view captured in SetAppearance and read by the message handler, so badges go to
        /// the bar that was styled most recently.
        /// </summary>
        BottomNavigationMenuView _bottomNavigationMenuView;

        public CustomShellBottomAppearance(IShellContext shellContext, ShellItem shellItem)
            : base(shellContext, shellItem)
        {

        }

        private void ChangeBadge(BottomNavigationMenuView menuView, int itemIndex, int badgeCount, string itemText)
        {
            // itemIndex must be a valid child position; for example, 2 selects the third tab.
            var item = (BottomNavigationItemView)menuView.GetChildAt(itemIndex);
            TextView badgeTextView = item.FindViewById<TextView>(Resource.Id.notificationsBadgeTextView);
            TextView titleTextView = item.FindViewById<TextView>(Resource.Id.tvCartText);

            if (badgeCount > 0)
            {
                // Layouts are inflated only when neither text view exists yet, so repeated
                // positive counts reuse the same views. For example, counts 3 and then 5 change
                // the badge text from "3" to "5".
                if (badgeTextView == null && titleTextView == null)
                {
                    var BadgeLayout = LayoutInflater.From(CrossCurrentActivity.Current.Activity).Inflate(Resource.Layout.BottomShellBadge, menuView, false);
                    var TitleLayout = LayoutInflater.From(CrossCurrentActivity.Current.Activity).Inflate(Resource.Layout.BottomShellTitle, menuView, false);
                    item.AddView(BadgeLayout);
                    item.AddView(TitleLayout);
                    badgeTextView = item.FindViewById<TextView>(Resource.Id.notificationsBadgeTextView);
                    titleTextView = item.FindViewById<TextView>(Resource.Id.tvCartText);
                }

                // The native title is blanked because the inflated title view now shows itemText
                // instead.
                item.SetTitle("");
                AppShellWithCampaign.IsCartAdded = true;

                badgeTextView.Text = badgeCount.ToString();
                titleTextView.Text = itemText;

                badgeTextView.SetBackgroundResource(Resource.Drawable.Badge_Shape);
                return;
            }

            // A count of zero or less restores the native title and takes out the added views.
            item.SetTitle(itemText);

            FrameLayout badgeView = item.FindViewById<FrameLayout>(Resource.Id.notificationsBadgeView);
            FrameLayout titleView = item.FindViewById<FrameLayout>(Resource.Id.cartBadgeView);

            if (badgeView != null && titleView != null)
            {
                item.RemoveView(badgeView);
            }
            item.RemoveView(titleView);

            AppShellWithCampaign.IsCartAdded = false;
        }

        public override void SetAppearance(BottomNavigationView bottomView, Xamarin.Forms.IShellAppearanceElement appearance)
        {
            base.SetAppearance(bottomView, appearance);

            // The menu view is the first child of the BottomNavigationView.
            _bottomNavigationMenuView = (BottomNavigationMenuView)bottomView.GetChildAt(0);

            var item = (BottomNavigationItemView)_bottomNavigationMenuView.GetChildAt(2);
            // Unsubscribing before subscribing leaves exactly one handler for this tracker, even
            // though SetAppearance runs more than once.
            MessagingCenter.Unsubscribe<ContentPage, string[]>(this, "ChangeBadge");
            MessagingCenter.Subscribe<ContentPage, string[]>(this, "ChangeBadge", (sender, args) =>
            {
                // args needs at least three elements, with the first two numeric. For example,
                // {"2","3","Cart"} shows a badge of 3 on the third tab with the label Cart.
                ChangeBadge(_bottomNavigationMenuView, Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), args[2]);
            });

            if (bottomView.Menu.Size() > 4)
            {
                for (var i = 0; i < bottomView.Menu.Size(); i++)
                {
                    var menuItem = bottomView.Menu.GetItem(i);
                    var title = new SpannableStringBuilder(menuItem.TitleFormatted);
                    var titleLength = title.Length();
                    // The true argument makes 11 a density-independent size. The span covers the
                    // whole title, from index 0 to its length.
                    title.SetSpan(new AbsoluteSizeSpan(11, true), 0, titleLength, SpanTypes.ExclusiveExclusive);
                    menuItem.SetTitle(title);
                }
            }

            // Blanks the third tab's title again after this pass restyled the menu, so it matches
            // a badge added earlier.
            if (AppShellWithCampaign.IsCartAdded)
            {
                item.SetTitle("");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose removes the message subscription.
            if (disposing)
                MessagingCenter.Unsubscribe<ContentPage, string[]>(this, "ChangeBadge");
            base.Dispose(disposing);
        }
    }
}
