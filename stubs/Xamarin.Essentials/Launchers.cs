// Stands in for Xamarin.Essentials' Browser, Launcher, PhoneDialer, Email and Share: what the device would open is printed through AndroidStandIn.Host.Print.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidStandIn;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
        public FeatureNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) { Host.Print("[browser " + new Uri(uri) + "]"); return Task.CompletedTask; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) { Host.Print("[launch " + (uri ?? throw new ArgumentNullException(nameof(uri))) + "]"); return Task.CompletedTask; }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Xamarin.Essentials also throws FeatureNotSupportedException when the device has no
        /// dialer; here any non-blank number is printed.
        /// </summary>
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            Host.Print("[dial " + number + "]");
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message) { Host.Print("[email " + string.Join(",", message.To ?? new List<string>()) + " " + message.Subject + "]"); return Task.CompletedTask; }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// A null request ends in NullReferenceException here, where Xamarin.Essentials throws
        /// ArgumentNullException first.
        /// </summary>
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (string.IsNullOrEmpty(request.Text) && string.IsNullOrEmpty(request.Uri)) throw new ArgumentException("Both the Text and Uri are invalid. Make sure to include at least one of them in the request.");
            Host.Print("[share " + string.Join(" ", new[] { request.Text, request.Uri }).Trim() + "]");
            return Task.CompletedTask;
        }
    }
}
