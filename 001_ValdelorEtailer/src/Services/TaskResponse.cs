using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Services
{
    /// <summary>
    /// Result of an operation: success flag, optional data, a message and whether the error is
    /// shown.
    /// </summary>
    public class TaskResponse
    {

        public bool ShowError;

        /// <summary>
        /// Holds the raw message; reading Message gives it with HTML stripped.
        /// </summary>
        public string _Message = string.Empty;
        public TaskResponse(bool v1, string v2, object p, bool v3 = true)
        {
            IsSucceed = v1;
            Message = v2;
            Data = p;
            this.ShowError = v3;
        }
        public TaskResponse()
        {

        }

        /// <summary>
        /// Sets an empty message, for results that carry no text.
        /// </summary>
        public TaskResponse(bool v1, object p, bool v3 = true)
        {
            IsSucceed = v1;
            Message = string.Empty;
            Data = p;
            this.ShowError = v3;
        }
        public bool IsSucceed { get; set; }
        public object Data { get; set; }
        public string Message
        {
            get
            {
                // Strips HTML on every read, so this field keeps its markup.
                return Utils.StripHTML(_Message);
            }
            set
            {
                _Message = value;
            }
        }

    }
}
