/*
 * Renders scanned bitmaps into a single PDF with PdfSharp, one page per bitmap. It writes the file
 * into the working directory through IFileHandler and reads it back as base64. Each page's size
 * comes from the bitmap's pixel size divided by the shared ScanSettings.Resolution, so that
 * resolution has to be set before any call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FileHandler;
using Logger;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Scanner
{
    /// <summary>
    /// Turns scanned pages into one PDF file in the working directory.
    /// </summary>
    public class PdfHandler
    {
        private IFileHandler _fileHandler;
        private ILog _log;

        public PdfHandler(IFileHandler fileHandler, ILog log)
        {
            _fileHandler = fileHandler;
            _log = log;
        }

        /// <summary>
        /// Writes one page per bitmap, sized from its pixels at ScanSettings.Resolution, and returns
        /// the file as base64; with deleteFile set the file is removed once it is read.
        /// </summary>
        public string FromBitmapListToBase64Process(List<Bitmap> bitmaps, string workingDirectory, bool deleteFile)
        {
            // Directory.CreateDirectory also creates missing parent folders; without this step,
            // WriteAllBytes below fails when the folder is missing.
            if (!_fileHandler.DirectoryExists(workingDirectory))
                _fileHandler.CreateDirectory(workingDirectory);

            // An empty bitmap list leaves the document without pages, and PdfSharp refuses to save
            // a document that has no pages.
            using (var document = new PdfDocument())
            {
                foreach (var bitmap in bitmaps)
                {
                    // Each bitmap is encoded as PNG in memory so that XImage can read it whatever
                    // its pixel format. The position is reset because Save leaves the stream at
                    // its end.
                    var pngStream = new MemoryStream();
                    bitmap.Save(pngStream, ImageFormat.Png);
                    pngStream.Position = 0;
                    using (var image = XImage.FromStream(pngStream))
                    {
                        var page = document.AddPage();
                        // Converts pixels to points at 72 per inch. For example, 1275 pixels at
                        // Resolution 150 give 1275 * 72 / 150 = 612 points, and 100 pixels give 48
                        // points.
                        page.Width = XUnit.FromPoint(bitmap.Width * 72.0 / ScanSettings.Resolution);
                        page.Height = XUnit.FromPoint(bitmap.Height * 72.0 / ScanSettings.Resolution);
                        using (var graphics = XGraphics.FromPdfPage(page))
                        {
                            // Stretches the image over the whole page, so the page size alone sets
                            // the scale.
                            graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
                        }
                    }
                }

                var pdfPath = _fileHandler.Combine(workingDirectory, $"Scan_{DateTime.Now:yyyyMMddHHmmssfff}.pdf");
                var pdfStream = new MemoryStream();
                document.Save(pdfStream);
                _fileHandler.WriteAllBytes(pdfPath, pdfStream.ToArray());
                _log.Info($"{bitmaps.Count} scanned pages written to {pdfPath}");

                // The base64 text is read back from the written file rather than taken from
                // pdfStream. With deleteFile false, the file stays in the working directory.
                var pdfAsBase64 = Convert.ToBase64String(_fileHandler.ReadAllBytes(pdfPath));
                if (deleteFile)
                    _fileHandler.DeleteFile(pdfPath);
                return pdfAsBase64;
            }
        }
    }
}
