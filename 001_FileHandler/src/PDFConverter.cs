using System;
using System.Diagnostics;

namespace FileHandler
{
    /// <summary>
    /// Runs the installed office suite headless to write a PDF next to no other output; the call
    /// blocks until the suite process exits.
    /// </summary>
    public class PDFConverter
    {
        public static void ConvertToPdf(string filePath, string targetPath)
        {
            var p = Process.Start(@"C:\Program Files\LibreOffice\program\soffice.exe", @"--headless --convert-to pdf " + Quote(filePath) + " --outdir " + Quote(targetPath));
            p.WaitForExit();
        }

        private static string Quote(string value)
        {
            // Strips embedded double quotes so a path cannot close its quoting early and split
            // into extra arguments; null becomes an empty quoted argument.
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
    }
}
