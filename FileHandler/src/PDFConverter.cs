/*
 * Converts a document to PDF by starting the office program headless as a separate process and
 * blocking until that process exits.
 */
using System;
using System.Configuration;
using System.Diagnostics;

namespace FileHandler
{
    public class PDFConverter
    {
        /// <summary>
        /// The office suite's program, from the appSetting LibreOfficePath when it is set.
        /// </summary>
        public static string LibreOfficePath => ConfigurationManager.AppSettings["LibreOfficePath"] ?? @"C:\Program Files\LibreOffice\program\soffice.exe";

        public static void ConvertToPdf(string filePath, string targetPath)
        {
            // Both paths are quoted so that spaces inside them survive, and targetPath is passed
            // as the output directory.
            using (var p = Process.Start(LibreOfficePath, @"--headless --convert-to pdf " + Quote(filePath) + " --outdir " + Quote(targetPath)))
            {
                p.WaitForExit();
            }
        }

        private static string Quote(string value)
        {
            // Embedded quotes are dropped rather than escaped, so a value cannot close the quoted
            // argument early; null becomes an empty quoted argument.
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
    }
}
