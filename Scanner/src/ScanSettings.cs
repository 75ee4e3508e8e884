namespace Scanner
{
    /// <summary>
    /// Scan options copied in from the program's settings before every scan.
    /// </summary>
    public static class ScanSettings
    {
        public static short Resolution { get; set; }
        public static bool EvenPageScanning { get; set; }
        public static bool SkipSecondPageScan { get; set; }
        public static string WorkingDirectory { get; set; }
        public static string WiaSettingsFilePath { get; set; }
    }
}
