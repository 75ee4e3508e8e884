/*
 * Scans pages from a WIA scanner and returns them as one base64-encoded PDF. The scanner choice
 * and picture settings are kept in an XML file next to the executing assembly. The constructor
 * loads that file, or writes the defaults if it is missing. SelectScanner stores a newly picked
 * device and saves the file, and ScanDocument applies the stored settings to the device, scans,
 * and passes the bitmaps to PdfHandler. The file handler and logger are static, so each new
 * instance replaces them for every instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using FileHandler;
using Logger;
using ScanWIA;
using ScanWIA.Extensions;
using WIA;

namespace Scanner.Handlers
{
    public class WiaScanHandler: Interfaces.IScan
    {
        private WIASettings Settings;
        private static IFileHandler _fileHandler;
        private static ILog _log;
        public string PdfAsBase64 { get; set; }

        /// <summary>
        /// Built once when the type is initialized, using a backslash separator.
        /// </summary>
        private static string wiaSettingsFilePath = AssemblyDirectory + "\\" + "WIASettings.xml";

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI, so its path may hold escapes such as %20.
                // UnescapeDataString turns them back into characters before the directory is
                // taken.
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        public WiaScanHandler(IFileHandler fileHandler, ILog log)
        {
            Settings = new WIASettings();
            _fileHandler = fileHandler;
            _log = log;
            // Runs last because reading uses both _fileHandler and _log, and a missing file is
            // filled from the default Settings created above.
            ReadSettings();

        }
        
        public string ScanDocument()
        {
            var emptyValue = "";
            _log.Debug("Inside WiaScanHandler ScanDocument()");

            ScannerDevice scannerDevice;
            try
            {
                // An empty ID counts as no scanner chosen, so the scan is skipped and an empty
                // string is returned.
                if (Settings.ScannerDeviceId == "")
                {
                    _log.Debug("No scanner was chosen");
                    return emptyValue;
                }

                scannerDevice = ScanWIA.WiaDevice.AsScannerDevice(ScanWIA.WiaDevice.FromDeviceId(Settings.ScannerDeviceId));
                SetScannerSettings(scannerDevice);
            }
            catch (Exception ex)
            {
                _log.Error("Error while trying to select WIA scanner Device or set scanner settings", ex);
                // The message text only picks which debug line is logged; both branches return the
                // empty value.
                if (ex.Message.Contains("No device with the ID"))
                    _log.Debug("Scanner inaccessible");
                else
                {
                    _log.Debug(ex.Message);
                }
                return emptyValue;
            }
            try
            {
                var pdfHandler = new PdfHandler(_fileHandler, _log);
                var scannedBitmaps = WIAHelper.Scan(scannerDevice);
                try
                {
                    PdfAsBase64 = pdfHandler.FromBitmapListToBase64Process(scannedBitmaps, ScanSettings.WorkingDirectory, true);
                }
                finally
                {
                    // Disposes every bitmap whether or not PDF conversion succeeded. If
                    // WIAHelper.Scan itself throws, there is no list to dispose, and the outer
                    // catch handles it.
                    foreach (var scannedBitmap in scannedBitmaps)
                    {
                        scannedBitmap.Dispose();
                    } 
                }
            }

            catch (Exception ex)
            {
                _log.Error("Error while trying scan using WIA and save new document", ex);
                return emptyValue;
            }

            // PdfAsBase64 is not cleared on failure, so after a failed scan it still holds the
            // previous result while the method returns an empty string.
            return PdfAsBase64;
        }

        private void SetScannerSettings(ScannerDevice scannerDevice)
        {
            scannerDevice.DeviceSettings.DocumentHandlingSelect = (DocumentHandlingSelect) Settings.DocumentHandlingSelected;

            // Duplex asks for two pages per sheet; every other handling mode asks for one.
            scannerDevice.DeviceSettings.Pages = Settings.DocumentHandlingSelected == (int)DocumentHandlingSelect.Duplex ? 2 : 1;

            scannerDevice.PictureSettings.CurrentIntent = (CurrentIntent) Settings.ScanType;
            scannerDevice.PictureSettings.HorizontalResolution = Settings.Resolution;
            scannerDevice.PictureSettings.VerticalResolution = Settings.Resolution;
            var sizes = WIAHelper.PagesSizesValues[Settings.PageType];
            // Extent is page size times resolution; for example, a width of 8.5 at resolution 300
            // gives 2550. The cast drops any fraction.
            scannerDevice.PictureSettings.HorizontalExtent = (int)(sizes.Width * Settings.Resolution);
            scannerDevice.PictureSettings.VerticalExtent = (int)(sizes.Height * Settings.Resolution);
            scannerDevice.PictureSettings.Threshold = Settings.Threshhold;

        }

        /// <summary>
        /// Opens the WIA device dialog and copies the chosen device's ID and name into Settings. It
        /// then saves the whole settings object so later instances load this scanner. Exceptions
        /// are logged, not rethrown.
        /// </summary>
        public void SelectScanner(IntPtr ctr)
        {
            try
            {
                Device selectedDevice = ScanWIA.WiaDevice
                    .FromUserDialog(WiaDeviceType.UnspecifiedDeviceType, false);
                var scannerDevice = ScanWIA.WiaDevice.AsScannerDevice(selectedDevice);

                Settings.ScannerDeviceId = ((ScanWIA.DeviceSettings)scannerDevice.DeviceSettings).DeviceID;
                Settings.ScannerName = ((ScanWIA.DeviceSettings)scannerDevice.DeviceSettings).DeviceName;
                
                SaveSettingsToPath(wiaSettingsFilePath);
            }
            catch (Exception ex)
            {
                _log.Error("Error while trying to select WIA scanner ",ex);
                
            }
        }
        
        private void ReadSettings()
        {
            if (!_fileHandler.Exists(wiaSettingsFilePath))
            {
                _log.Info("setting file (WIASettings.xml) not found at path: " + wiaSettingsFilePath);

                // Writes the default settings so that later runs find a file to read.
                SaveSettingsToPath(wiaSettingsFilePath);
            }
            else ReadSettingFromPath(wiaSettingsFilePath);
        }

        private void ReadSettingFromPath(string path)
        {
            try
            {
                _log.Info("reading setting file (WIASettings.xml)");
                var serializer = new XmlSerializer(typeof(WIASettings));
                using (StreamReader sr = new StreamReader(path))
                {
                    // If deserialization fails, Settings keeps the defaults from the constructor.
                    Settings = (WIASettings) serializer.Deserialize(sr);
                }

            }
            catch (Exception ex)
            {
                _log.Error("Failed while to trying to load setting from file", ex);
            }
        }

        private void SaveSettingsToPath(string path)
        {
            try
            {
                _log.Info("Save selected scanner device ID to WIA setting file: " + path);
                var serializer = new XmlSerializer(typeof(WIASettings));
                
                // StreamWriter overwrites any existing file at this path.
                using (TextWriter writer = new StreamWriter(path))
                {
                    serializer.Serialize(writer, Settings);
                }

            }
            catch (Exception ex)
            {
                _log.Error("Failed to save settings file", ex);
            }
        }
    }
}
