// Stand-in for the ScanWIA wrapper over WIA: a scanner device is a folder of page images, fed one
// page (two in duplex) per PerformScan, each drawn into the extent at the resolution asked for. A
// page file that is no image jams the paper.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using ScannerDrivers;
using ScanWIA.Events;
using ScanWIA.Extensions;
using WIA;

namespace ScanWIA
{
    public enum DocumentHandlingStatus
    {
        None = 0,
        Feed = 1
    }

    public static class WiaDevice
    {
        public static Device FromDeviceId(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId) || !Directory.Exists(deviceId))
                throw new WiaException($"No device with the ID {deviceId} was found");
            return new Device(deviceId);
        }

        /// <summary>
        /// The device "chosen in the dialog" is the folder named by SCANNER_STUB_FOLDER.
        /// </summary>
        public static Device FromUserDialog(WiaDeviceType deviceType, bool alwaysSelectDevice)
        {
            // deviceType and alwaysSelectDevice are ignored in this stub. WIA's device dialog
            // honours both.
            return FromDeviceId(PageFolder.Chosen);
        }

        public static ScannerDevice AsScannerDevice(Device device)
        {
            return new ScannerDevice(device.DeviceID);
        }
    }

    public class DeviceSettings
    {
        internal readonly Queue<string> PendingPages;

        public DeviceSettings(string deviceId)
        {
            DeviceID = deviceId;
            DeviceName = Path.GetFileName(Path.GetFullPath(deviceId).TrimEnd(Path.DirectorySeparatorChar));
            PendingPages = new Queue<string>(PageFolder.PageFiles(deviceId));
        }

        public string DeviceID { get; }
        public string DeviceName { get; }
        public DocumentHandlingSelect DocumentHandlingSelect { get; set; }
        public int Pages { get; set; } = 1;

        public DocumentHandlingStatus DocumentHandlingStatus =>
            PendingPages.Count > 0 ? DocumentHandlingStatus.Feed : DocumentHandlingStatus.None;
    }

    public class PictureSettings
    {
        public CurrentIntent CurrentIntent { get; set; }
        public int HorizontalResolution { get; set; }
        public int VerticalResolution { get; set; }
        public int HorizontalExtent { get; set; }
        public int VerticalExtent { get; set; }
        public int Threshold { get; set; }
    }

    public class ScannerDevice
    {
        public ScannerDevice(string deviceId)
        {
            DeviceSettings = new DeviceSettings(deviceId);
            PictureSettings = new PictureSettings();
        }

        public DeviceSettings DeviceSettings { get; }
        public PictureSettings PictureSettings { get; }

        /// <summary>
        /// formatId is ignored in this stub, so every page comes back as a Bitmap. WIA uses it to
        /// choose the transfer format.
        /// </summary>
        public IEnumerable<Image> PerformScan(string formatId)
        {
            var pending = DeviceSettings.PendingPages;
            if (pending.Count == 0)
                throw new COMException("The feeder is empty", unchecked((int)0x80210003));

            var images = new List<Image>();
            for (int i = 0; i < DeviceSettings.Pages && pending.Count > 0; i++)
            {
                Bitmap page;
                try
                {
                    page = new Bitmap(pending.Dequeue());
                }
                catch (ArgumentException)
                {
                    throw new COMException("The paper is jammed", unchecked((int)0x80210002));
                }
                using (var source = page)
                {
                    var scan = new Bitmap(PictureSettings.HorizontalExtent, PictureSettings.VerticalExtent);
                    scan.SetResolution(PictureSettings.HorizontalResolution, PictureSettings.VerticalResolution);
                    using (var graphics = Graphics.FromImage(scan))
                    {
                        graphics.DrawImage(source, 0, 0, scan.Width, scan.Height);
                    }
                    images.Add(scan);
                }
            }
            return images;
        }
    }
}

namespace ScanWIA.Extensions
{
    public enum DocumentHandlingSelect
    {
        Feeder = 1,
        Flatbed = 2,
        Duplex = 4
    }

    public enum CurrentIntent
    {
        Color = 1,
        Grayscale = 2,
        BlackAndWhite = 4
    }
}

namespace ScanWIA.Events
{
    public class WiaException : System.Exception
    {
        public WiaException(string message) : base(message)
        {
        }

        public static string GetMessageFromComException(COMException comException)
        {
            return $"WIA error 0x{comException.ErrorCode:X8}: {comException.Message}";
        }
    }
}
