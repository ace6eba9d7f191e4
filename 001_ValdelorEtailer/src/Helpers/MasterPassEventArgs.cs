/*
 * Event arguments that carry a MasterPass check response to the handlers.
 */
using System;
using Valdelor.Etailer.Models.Response;

namespace Valdelor.Etailer.Helpers
{
    public class MasterPassEventArgs : EventArgs
    {
        public CheckMasterPassResponseModel response { get; set; }
    }
}
