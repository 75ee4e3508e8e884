using FileHandler;
using Logger;
using ScanWIA;
using ScanWIA.Events;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Scanner.Handlers
{
    public static class WIAHelper
    {
        public enum PageSizeType
        {
            A4 = 1,
            A5 = 2,
            A6 = 3
        }

        /// <summary>
        /// Sizes are in inches, width first, built from millimetres; A4 is 210 x 297 mm, about 8.27
        /// x 11.69 in. Every size is portrait, taller than wide.
        /// </summary>
        public static Dictionary<PageSizeType, SizeF> PagesSizesValues =
            new Dictionary<PageSizeType, SizeF>()
        {
            { PageSizeType.A4, new SizeF(MmToInch(210), MmToInch(297)) },
            { PageSizeType.A5, new SizeF(MmToInch(148), MmToInch(210)) },
            { PageSizeType.A6, new SizeF(MmToInch(105), MmToInch(148)) }
        };

        /// <summary>
        /// convert mm to inch
        /// </summary>
        public static float MmToInch(int mm) => 0.03937f * mm;

        /// <summary>
        /// scan then convert to bitmap and return image list
        /// </summary>
        public static List<Bitmap> Scan(ScannerDevice scannerDevice)
        {
            // WIA code for an empty feeder, compared against the low 16 bits of the HRESULT.
            const int WiaErrorPaperEmpty = 3;

            List<Bitmap> bitmaps = new List<Bitmap>();
            ScanWIA.DocumentHandlingStatus pendingScans = scannerDevice.DeviceSettings.DocumentHandlingStatus;
            try
            {
                // Keeps scanning while the device reports Feed; the status is re-read after each
                // pass, so a device that never reports Feed returns an empty list.
                while (pendingScans == ScanWIA.DocumentHandlingStatus.Feed)
                {
                    var images = scannerDevice.PerformScan("{B96B3CB1-0728-11D3-9D7B-0000F81EF32E}").ToList();
                    foreach (var img in images)
                    {
                        // Each image is copied into a new Bitmap before it is added to the list.
                        bitmaps.Add(new Bitmap(img));
                    }
                    pendingScans = scannerDevice.DeviceSettings.DocumentHandlingStatus;
                }
            }
            catch (System.Runtime.InteropServices.COMException cex)
            {
                // An empty feeder surfaces as a COMException, so pages gathered before it are
                // still returned; any other error fails the scan.
                int wiaErrorCode = GetWiaErrorCode(cex);
                if (wiaErrorCode != WiaErrorPaperEmpty)
                {
                    // some other type of error occurred
                    string errorMessage = WiaException.GetMessageFromComException(cex);
                    throw new WiaException(errorMessage);
                }
            }
            return bitmaps;
        }

        /// <summary>
        /// Get the error code thrown by WIA driver
        /// </summary>
        private static int GetWiaErrorCode(this System.Runtime.InteropServices.COMException cx)
        {
            const int FacilityWia = 33; // WIA error codes are in this facility

            int errorCode = cx.ErrorCode;
            // Example: 0x80210003 gives code 3 and facility 0x21, which is 33.
            int code = errorCode & 0xFFFF;
            int facility = (errorCode >> 16) & 0x1fff;

            // WIA sets an HRESULT to indicate specific failures.
            // this is documented for WIA drivers in the DDK

            if (facility != FacilityWia)
                return -1;
            else
                return code;
        }

    }
}
