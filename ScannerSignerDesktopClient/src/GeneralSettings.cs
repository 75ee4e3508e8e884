using System.Configuration;

namespace ScannerSignerDesktopClient
{
    /// <summary>
    /// Class for managing general settings values.
    /// </summary>
    public class GeneralSettings
    {
        /// <summary>
        /// Name of the scanner being used.
        /// </summary>
        public static string ScannerType => ConfigurationManager.AppSettings["ScannerType"];

        /// <summary>
        /// Resolution for scanning.
        /// </summary>
        public static short ScanResolution => System.Convert.ToInt16(ConfigurationManager.AppSettings["ScanResolution"]);

        /// <summary>
        /// Indicates whether to skip the second page scan.
        /// </summary>
        public static bool SkipSecondPageScan => System.Convert.ToBoolean(ConfigurationManager.AppSettings["SkipSecondPageScan"]);

        /// <summary>
        /// Indicates whether to scan even pages.
        /// </summary>
        public static bool EvenPageScanning => System.Convert.ToBoolean(ConfigurationManager.AppSettings["EvenPageScanning"]);
        /// <summary>
        /// Directory where scanned files are stored temporarily. 
        /// </summary>
        public static string ScanningWorkingDirectory => ConfigurationManager.AppSettings["ScanningWorkingDirectory"];
        
        /// <summary>
        /// Wia Scanner settings file path.
        /// </summary>
        public static string WiaSettingsFilePath => ConfigurationManager.AppSettings["WiaSettingsFilePath"];
    }
}
