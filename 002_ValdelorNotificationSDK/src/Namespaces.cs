// 004 imports these two namespaces; what it takes from them (INotificationManager, NotificationEventArgs,
// NotificationSettingsModel) is the app's own (Valdelor.Etailer.Interfaces/Models), so they hold nothing public.
namespace Valdelor.NotificationSDK.Abstraction { internal static class NamespaceMarker { } }
namespace Valdelor.NotificationSDK.Class { internal static class NamespaceMarker { } }
