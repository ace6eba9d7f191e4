/*
 * Android implementation of ITabBarManager, registered with the Xamarin.Forms DependencyService by
 * the assembly attribute; TabBarItemChanged packs its three strings into TabBarEventArgs and
 * raises OnTabBarItemChanged.
 */
using System;
using Valdelor.Etailer.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(MelnoBex.Droid.AndroidTabBarManager))]
namespace MelnoBex.Droid
{
    public class AndroidTabBarManager : ITabBarManager
    {
        public event EventHandler<TabBarEventArgs> OnTabBarItemChanged;

        public bool Initialized { get => _Initialized; set => _Initialized = value; }
        private bool _Initialized { get; set; }

        public void Initialize()
        {
            Initialized = true;
        }

        public void TabBarItemChanged(string title, string message, string data)
        {
            var _data = new TabBarEventArgs()
            {
                Title = title,
                Message = message,
                Data = data
            };
            // The event is raised with a null sender, and nothing happens when no handler is
            // subscribed.
            OnTabBarItemChanged?.Invoke(null, _data);
        }
    }
}
