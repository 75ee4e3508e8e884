/*
 * Maps the user's chosen scanning method to the scanner type to use, defaulting to WIA.
 */
using Scanner;
using ScannerSignerDesktopClient.Models;

namespace ScannerSignerDesktopClient
{
    public static class ScannerSelector
    {
        public static ScannerType GetScannerType(ScanningMethod scanningMethod)
        {
            switch (scanningMethod)
            {
                case ScanningMethod.WIA:
                    {
                        return ScannerType.Wia;
                    }
                case ScanningMethod.Twain:
                    {
                        return ScannerType.TwainScanner;
                    }
            }
            // Any method other than WIA or Twain falls through to WIA.
            return ScannerType.Wia;
        }
    }
}
