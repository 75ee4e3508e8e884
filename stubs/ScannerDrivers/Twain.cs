// Stand-in for the TWAIN driver layer (TwainLib): the source is the folder named by
// SCANNER_STUB_FOLDER, and with none named Acquire fails. Once Acquire has enabled it,
// PassMessage reports TransferReady for the next message the window's filter sees (CloseRequest
// when the folder holds no pages), and TransferPictures hands each page over as a packed 24-bit
// DIB in unmanaged memory, which GlobalFree releases.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ScannerDrivers;

namespace TwainLib
{
    public enum TwainCommand
    {
        Not,
        Null,
        TransferReady,
        CloseRequest,
        CloseOk,
        DeviceEvent
    }

    public class Twain
    {
        private static string _selectedSource;
        private IntPtr _hwnd;
        private string _openSource;

        public void Init(IntPtr hwndp)
        {
            _hwnd = hwndp;
        }

        /// <summary>
        /// The source "chosen in the dialog" is the folder named by SCANNER_STUB_FOLDER.
        /// </summary>
        public void Select()
        {
            _selectedSource = PageFolder.Chosen;
        }

        public void Acquire()
        {
            _openSource = _selectedSource ?? PageFolder.Chosen ?? throw new InvalidOperationException("No TWAIN source is available");
            // The source answers through the window's message queue.
            Control.FromHandle(_hwnd)?.BeginInvoke((Action)(() => { }));
        }

        public TwainCommand PassMessage(ref Message m)
        {
            if (_openSource == null)
                return TwainCommand.Not;
            return PageFolder.PageFiles(_openSource).Length > 0 ? TwainCommand.TransferReady : TwainCommand.CloseRequest;
        }

        public ArrayList TransferPictures()
        {
            var dibs = new ArrayList();
            foreach (var file in PageFolder.PageFiles(_openSource))
            {
                using (var page = new Bitmap(file))
                {
                    dibs.Add(ToDib(page));
                }
            }
            return dibs;
        }

        public void CloseSrc()
        {
            _openSource = null;
        }

        public static IntPtr GlobalLock(IntPtr handle)
        {
            return handle;
        }

        public static void GlobalUnlock(IntPtr handle)
        {
        }

        public static IntPtr GlobalFree(IntPtr handle)
        {
            Marshal.FreeHGlobal(handle);
            return IntPtr.Zero;
        }

        private static IntPtr ToDib(Bitmap page)
        {
            const int headerSize = 40;
            int stride = (page.Width * 3 + 3) & ~3;
            IntPtr dib = Marshal.AllocHGlobal(headerSize + stride * page.Height);
            int[] header = { headerSize, page.Width, page.Height, 1 | (24 << 16), 0, stride * page.Height,
                (int)(page.HorizontalResolution / 0.0254), (int)(page.VerticalResolution / 0.0254), 0, 0 };
            Marshal.Copy(header, 0, dib, header.Length);

            var data = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            var row = new byte[stride];
            // DIB rows run bottom-up.
            for (int y = 0; y < page.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, stride);
                Marshal.Copy(row, 0, dib + headerSize + (page.Height - 1 - y) * stride, stride);
            }
            page.UnlockBits(data);
            return dib;
        }
    }
}
