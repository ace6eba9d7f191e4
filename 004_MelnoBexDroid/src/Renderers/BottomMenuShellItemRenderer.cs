/*
 * Shell item renderer for the bottom tabs. Each tab selection first notifies the shared tab-bar
 * manager and then continues with the base selection. Tapping the tab that is already selected
 * pops that section's navigation stack back to its root page, on the main thread.
 */
using Android.Content;
using Android.Views;
using Valdelor.Etailer.CustomControl;
using Valdelor.Etailer.Interfaces;
using MelnoBex.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MelnoBex.Droid.Renderers
{
    public class BottomMenuShellItemRenderer : ShellItemRenderer
    {
        public BottomMenuShellItemRenderer(IShellContext shellContext)
            : base(shellContext)
        {
        }

        protected override bool OnItemSelected(IMenuItem item)
        {
            try
            {
                // Any exception here is swallowed, including the one a missing DependencyService
                // registration would cause, so a failure does not stop the selection.
                DependencyService.Get<ITabBarManager>().TabBarItemChanged("item", "item", "item");

            }
            catch (System.Exception)
            {

            }
            return base.OnItemSelected(item);
        }

        protected override void OnTabReselected(ShellSection shellSection)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Only the pop to the root page runs on reselect; the base reselect behaviour is
                // not called.
                await shellSection?.Navigation.PopToRootAsync();
            });
        }
    }
}
