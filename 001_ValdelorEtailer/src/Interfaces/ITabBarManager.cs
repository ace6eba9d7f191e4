using System;

namespace Valdelor.Etailer.Interfaces
{
    public class TabBarEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// Relays the platform tab bar's item changes to the views that subscribe.
    /// </summary>
    public interface ITabBarManager
    {
        bool Initialized { get; set; }
        event EventHandler<TabBarEventArgs> OnTabBarItemChanged;
        void Initialize();
        void TabBarItemChanged(string title, string message, string data);
    }
}
