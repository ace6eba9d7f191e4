// Stands in for Scandit.BarcodePicker.Unified: there is no Scandit camera here, so the picker holds its settings and state and never scans.
using System.Collections.Generic;
using System.Threading.Tasks;
using Scandit.BarcodePicker.Unified.Abstractions;

namespace Scandit.BarcodePicker.Unified
{
    public enum Symbology { Qr, Ean13, Upce, Ean8, Upca, DataMatrix, Code128 }

    public static class ScanditService
    {
        public static IBarcodePicker BarcodePicker { get; } = new Picker();

        class Picker : IBarcodePicker
        {
            ScanSettings settings = new ScanSettings();
            bool scanning;
            public event DidScanDelegate DidScan;
            public ScanSettings GetDefaultScanSettings() => new ScanSettings();
            public Task ApplySettingsAsync(ScanSettings scanSettings) { settings = scanSettings; return Task.CompletedTask; }
            /// <summary>
            /// Only the flag changes here. This stub opens no camera and never raises DidScan,
            /// unlike Scandit's picker, which starts the camera preview and recognition.
            /// </summary>
            public Task StartScanningAsync(bool startInPausedState) { scanning = !startInPausedState; return Task.CompletedTask; }
            public Task StopScanningAsync() { scanning = false; return Task.CompletedTask; }
        }
    }

    public class ScanSettings
    {
        readonly HashSet<Symbology> enabled = new HashSet<Symbology>();
        /// <summary>
        /// Nothing in this stub reads the set, so enabling a symbology has no effect, unlike
        /// Scandit, where the enabled symbologies decide which codes are recognized.
        /// </summary>
        public void EnableSymbology(Symbology symbology, bool enabled) { if (enabled) this.enabled.Add(symbology); else this.enabled.Remove(symbology); }
    }
}

namespace Scandit.BarcodePicker.Unified.Abstractions
{
    public delegate void DidScanDelegate(ScanSession session);
    public enum DidStopReason { StoppedByUser, Cancelled }

    public interface IBarcodePicker
    {
        event DidScanDelegate DidScan;
        ScanSettings GetDefaultScanSettings();
        Task ApplySettingsAsync(ScanSettings scanSettings);
        Task StartScanningAsync(bool startInPausedState);
        Task StopScanningAsync();
    }

    public class ScanSession
    {
        public IList<Barcode> NewlyRecognizedCodes { get; } = new List<Barcode>();
    }

    public class Barcode
    {
        public string Data { get; set; }
    }
}

namespace Scandit.BarcodePicker.Unified.Abstractions.Capture { class Namespace { } }
