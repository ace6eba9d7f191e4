/*
 * Carries the outcome of an operation: a success flag, an optional payload, a message whose HTML
 * is stripped whenever it is read, and a flag for whether an error should be shown.
 */
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Services
{
    public class TaskResponse
    {

        public bool ShowError;

        /// <summary>
        /// Holds the message exactly as assigned; the Message getter strips HTML from this raw text
        /// on each read.
        /// </summary>
        public string _Message = string.Empty;
        public TaskResponse(bool success, string msg, object data = null, bool showError = true)
        {
            IsSucceed = success;
            Message = msg;
            Data = data;
            this.ShowError = showError;
        }
        /// <summary>
        /// Leaves every default in place: IsSucceed false, Data null, _Message empty and ShowError
        /// false.
        /// </summary>
        public TaskResponse()
        {

        }

        /// <summary>
        /// A failure's text, passed as data, becomes the message; a success keeps it as data only.
        /// </summary>
        public TaskResponse(bool success, object data, bool msgShown = true)
        {
            IsSucceed = success;
            // For example, (false, "Timeout") sets Message to "Timeout", while (true, "Timeout")
            // leaves Message empty and keeps the string only in Data.
            Message = !success && data is string text ? text : string.Empty;
            Data = data;
            this.ShowError = msgShown;
        }
        public bool IsSucceed { get; set; }
        public object Data { get; set; }
        public string Message
        {
            get
            {
                return Utils.StripHTML(_Message);
            }
            set
            {
                _Message = value;
            }
        }

    }
}
