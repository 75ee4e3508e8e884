using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScannerSigner.Tests
{
    /// <summary>
    /// Folders, drawn pages and PDF page sizes for the tests.
    /// </summary>
    public static class TestFiles
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ScannerSignerTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A folder of page images, one page a width, each drawn with a frame and its number.
        /// </summary>
        public static string PageFolder(params int[] widths)
        {
            var folder = NewFolder();
            for (int i = 0; i < widths.Length; i++)
            {
                using (var page = new Bitmap(widths[i], 300))
                using (var graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawRectangle(Pens.Black, 5, 5, widths[i] - 10, 290);
                    graphics.FillEllipse(Brushes.Blue, 10, 10 + i * 20, 30, 30);
                    page.Save(Path.Combine(folder, $"page{i + 1}.png"), ImageFormat.Png);
                }
            }
            return folder;
        }

        /// <summary>
        /// Width and height in points of each page of a PDF.
        /// </summary>
        public static (int Width, int Height)[] PageSizes(byte[] pdf)
        {
            using (var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import))
            {
                return document.Pages.Cast<PdfPage>()
                    .Select(p => ((int)Math.Round(p.Width.Point), (int)Math.Round(p.Height.Point)))
                    .ToArray();
            }
        }
    }
}
