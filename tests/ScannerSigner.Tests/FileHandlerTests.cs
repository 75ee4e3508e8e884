/*
 * Checks three file operations through WindowsFileHandler and StateFileWriter. State lines go into
 * a dated monitor file, a text document becomes a one-page PDF, and WIASettings is written to XML
 * and read back. Each test works in its own new temporary folder, so no test sees another's files.
 */
using System;
using System.IO;
using FileHandler;
using Scanner.Handlers;
using Xunit;

namespace ScannerSigner.Tests
{
    public class FileHandlerTests
    {
        private readonly IFileHandler _fileHandler = new WindowsFileHandler();

        [Fact]
        public void StateFileWriterWritesEachStateOnItsOwnLine()
        {
            var folder = Path.Combine(TestFiles.NewFolder(), "Monitor");
            var writer = new StateFileWriter(new ScannerSignerDesktopClient.Logger(), _fileHandler, folder);

            writer.WriteState("Scanner ready");
            // The source text holds a backslash followed by t, while the expected line holds a
            // real tab, so the writer must turn that escape into a tab.
            writer.WriteState("Scan done\\t3 pages");

            var lines = File.ReadAllLines(Path.Combine(folder, $"Monitor_{DateTime.Now:ddMMyyyy}.txt"));
            Assert.Equal(new[] { "Scanner ready", "Scan done\t3 pages" }, lines);
        }

        [Fact]
        public void ConvertToPdfWritesPdfIntoTargetFolder()
        {
            var folder = TestFiles.NewFolder();
            var document = Path.Combine(folder, "letter.txt");
            File.WriteAllText(document, "Please sign here.");
            var target = Path.Combine(folder, "out");

            _fileHandler.ConvertToPdf(document, target);

            var pdf = File.ReadAllBytes(Path.Combine(target, "letter.pdf"));
            Assert.Single(TestFiles.PageSizes(pdf));
        }

        [Fact]
        public void XmlDataRoundTrips()
        {
            var path = Path.Combine(TestFiles.NewFolder(), "settings.xml");
            var settings = new WIASettings { ScannerName = "Office", PageType = WIAHelper.PageSizeType.A5, Resolution = 300 };

            _fileHandler.WriteXmldataByType(path, typeof(WIASettings), settings);
            var read = (WIASettings)_fileHandler.ReadXMLData(path, typeof(WIASettings));

            // ScanType is never set, so the expected 4 has to come through the round trip from the
            // value the type holds when unset.
            Assert.Equal(("Office", WIAHelper.PageSizeType.A5, 300, 4), (read.ScannerName, read.PageType, read.Resolution, read.ScanType));
        }
    }
}
