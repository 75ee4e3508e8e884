// Stand-in scanner: shared by the WIA and TWAIN stand-ins. A scanner's pages are the image files
// of a folder, read in file-name order.
using System;
using System.IO;
using System.Linq;

namespace ScannerDrivers
{
    internal static class PageFolder
    {
        /// <summary>
        /// Names the folder that the scanner chosen in a dialog (WIA) or the TWAIN source scans.
        /// </summary>
        public const string FolderVariable = "SCANNER_STUB_FOLDER";

        private static readonly string[] ImageExtensions = { ".png", ".bmp", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };

        public static string Chosen => Environment.GetEnvironmentVariable(FolderVariable);

        public static string[] PageFiles(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return new string[0];
            return Directory.GetFiles(folder)
                .Where(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToArray();
        }
    }
}
