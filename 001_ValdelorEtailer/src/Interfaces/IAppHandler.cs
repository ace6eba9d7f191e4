/*
 * Platform hooks to check for an installed package, close this app, or launch another app by URI
 * or GarantiPayModel.
 */
using System.Threading.Tasks;
using Valdelor.Etailer.Models;

namespace Valdelor.Etailer.Interfaces
{
    public interface IAppHandler
    {
        bool IsAppInstalled(string packageName);
        void CloseApplication();
        Task<bool> LaunchApp(string uri);
        Task<bool> LaunchApp(GarantiPayModel model);
    }
}
