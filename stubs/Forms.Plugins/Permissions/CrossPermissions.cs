// Stands in for Plugin.Permissions (v6): the device has a camera and a microphone; a request gets the user's Answer.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new DevicePermissions();

        // What the user answers when asked; the host or a test may change it.
        public static PermissionStatus Answer { get; set; } = PermissionStatus.Granted;

        class DevicePermissions : IPermissions
        {
            readonly Dictionary<Permission, PermissionStatus> status = new Dictionary<Permission, PermissionStatus>();

            public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
                => Task.FromResult(status.TryGetValue(new T().Permission, out var s) ? s : PermissionStatus.Unknown);

            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
            {
                var p = new T().Permission;
                // A Granted answer is kept and not asked again, and any other status is replaced
                // by Answer on each request. For example, with Answer set to Denied and then
                // Granted, two requests return Denied and then Granted. The library asks the
                // operating system instead.
                if (!status.TryGetValue(p, out var s) || s != PermissionStatus.Granted) status[p] = s = Answer;
                return Task.FromResult(s);
            }

            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
                => Task.FromResult(status.TryGetValue(permission, out var s) && s == PermissionStatus.Denied);
        }
    }

    public abstract class BasePermission
    {
        protected BasePermission(Permission permission) => Permission = permission;
        public Permission Permission { get; }
    }

    public class CameraPermission : BasePermission { public CameraPermission() : base(Permission.Camera) { } }
    public class MicrophonePermission : BasePermission { public MicrophonePermission() : base(Permission.Microphone) { } }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Camera, Microphone }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}
