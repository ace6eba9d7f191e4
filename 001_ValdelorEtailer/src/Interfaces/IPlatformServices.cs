/*
 * Small platform contracts the shared code calls: hide the keyboard, start or stop speech
 * recognition in a given culture, ask for notification permission and clear all cookies.
 */
using System.Threading.Tasks;

namespace Valdelor.Etailer.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }

    public interface ISpeechToText
    {
        void StartSpeechToText(string LanguageCulture);
        void StopSpeechToText();
    }

    /// <summary>
    /// Marks the sender of the "SpeechRecognition" messages.
    /// </summary>
    public interface ISpeechResultSender
    {
    }

    public interface IPostNotificationPermissionService
    {
        Task<bool> CheckAndRequestPermissions();
    }

    public interface IClearCookies
    {
        void ClearAllCookies();
    }
}
