/*
 * Drives the WIA and TWAIN scan handlers from ScannerFactory against folders of drawn page images,
 * then checks the page sizes of the base64 PDF each scan returns. An empty result means no scan.
 * The WIA handler reads WIASettings.xml beside the assembly, the TWAIN handler reads the
 * SCANNER_STUB_FOLDER environment variable, and both read the static ScanSettings. All three are
 * shared process state that each test sets before it scans.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FileHandler;
using Scanner;
using Scanner.Handlers;
using Xunit;

namespace ScannerSigner.Tests
{
    public class ScannerTests
    {
        private static readonly string WiaSettingsFile = Path.Combine(WiaScanHandler.AssemblyDirectory, "WIASettings.xml");
        private readonly IFileHandler _fileHandler = new WindowsFileHandler();
        private readonly ScannerFactory _factory;

        /// <summary>
        /// xUnit makes a new instance for every test, so this resets the static ScanSettings and
        /// gives each test a fresh work folder.
        /// </summary>
        public ScannerTests()
        {
            _factory = new ScannerFactory(_fileHandler, new ScannerSignerDesktopClient.Logger());
            ScanSettings.Resolution = 150;
            ScanSettings.WorkingDirectory = Path.Combine(TestFiles.NewFolder(), "work");
            ScanSettings.SkipSecondPageScan = false;
            ScanSettings.EvenPageScanning = false;
        }

        [Fact]
        public void WiaScanGivesOnePortraitPagePerFedPage()
        {
            // The device id is a folder of images 100, 200 and 300 pixels wide. The expected sizes
            // are all equal, so the A6 page type, not the image width, decides each page.
            var settings = new WIASettings { ScannerDeviceId = TestFiles.PageFolder(100, 200, 300), PageType = WIAHelper.PageSizeType.A6 };
            _fileHandler.WriteXmldataByType(WiaSettingsFile, typeof(WIASettings), settings);

            var pdf = _factory.GetScanHandler(ScannerType.Wia).ScanDocument();

            // A6 is 105 x 148 mm: 298 x 420 points.
            Assert.Equal(new[] { (298, 420), (298, 420), (298, 420) }, TestFiles.PageSizes(Convert.FromBase64String(pdf)));
        }

        [Fact]
        public void WiaScanWithNoScannerChosenGivesNothing()
        {
            // Without the settings file the handler has no device, and the test expects it to
            // write the file anew and return an empty string.
            File.Delete(WiaSettingsFile);

            var pdf = _factory.GetScanHandler(ScannerType.Wia).ScanDocument();

            Assert.True(File.Exists(WiaSettingsFile));
            Assert.Equal("", pdf);
        }

        [Fact]
        public void WiaScanThatJamsGivesNothing()
        {
            var folder = TestFiles.PageFolder(100, 200);
            _fileHandler.WriteXmldataByType(WiaSettingsFile, typeof(WIASettings), new WIASettings { ScannerDeviceId = folder });
            var handler = _factory.GetScanHandler(ScannerType.Wia);
            // A first scan with two good pages shows the handler works, so the later empty result
            // comes from the third file alone.
            Assert.NotEmpty(handler.ScanDocument());

            // A page that is no image jams the stand-in scanner after the first two.
            File.WriteAllText(Path.Combine(folder, "page3.png"), "no image");

            Assert.Equal("", handler.ScanDocument());
        }

        /// <summary>
        /// With even-page scanning on, skipping the second pass keeps only the second and fourth
        /// pages: 200 and 400 pixels at 150 dpi give 96 and 192 points.
        /// </summary>
        [Theory]
        [InlineData(true, new[] { 96, 192 })]
        [InlineData(false, new[] { 48, 96, 144, 192 })]
        public void TwainScanKeepsEvenPagesWhenSecondPageScanIsSkipped(bool skipSecondPageScan, int[] pageWidths)
        {
            Environment.SetEnvironmentVariable("SCANNER_STUB_FOLDER", TestFiles.PageFolder(100, 200, 300, 400));
            ScanSettings.SkipSecondPageScan = skipSecondPageScan;
            ScanSettings.EvenPageScanning = true;

            var handler = _factory.GetScanHandler(ScannerType.TwainScanner);
            handler.SelectScanner(IntPtr.Zero);
            var pdf = handler.ScanDocument();

            // At 150 dpi, 100 pixels are 48 points.
            var sizes = TestFiles.PageSizes(Convert.FromBase64String(pdf));
            Assert.Equal(pageWidths, Array.ConvertAll(sizes, s => s.Width));
        }

        [Fact]
        public void TwainScanWithNoSourceEndsWithNothing()
        {
            Environment.SetEnvironmentVariable("SCANNER_STUB_FOLDER", null);
            var handler = _factory.GetScanHandler(ScannerType.TwainScanner);
            handler.SelectScanner(IntPtr.Zero);

            // Running the scan on a task lets a hanging scan fail after 30 seconds instead of
            // blocking the whole run.
            var scan = Task.Run(() => handler.ScanDocument());

            Assert.True(scan.Wait(30000), "the TWAIN scanning form never closed");
            Assert.True(string.IsNullOrEmpty(scan.Result));
        }
    }
}
