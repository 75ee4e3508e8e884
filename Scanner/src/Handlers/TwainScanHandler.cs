/*
 * Provides TWAIN scanning for IScan. ScanDocument blocks its caller while a modal
 * TwainScanningForm, run on a new STA thread, drives the driver and hands back the PDF as base64.
 * SelectScanner opens TWAIN source selection for a window handle. Failures in either method are
 * logged rather than thrown, so a failed scan returns an empty string.
 */
using System;
using System.Threading;
using FileHandler;
using Logger;
using TwainLib;

namespace Scanner.Handlers
{
    public class TwainScanHandler : Interfaces.IScan
    {
        private IFileHandler _fileHandler;
        private ILog _log;

        public TwainScanHandler(IFileHandler fileHandler, ILog log)
        {
            _fileHandler = fileHandler;
            _log = log;
        }

        /// <summary>
        /// Runs TwainScanningForm modally and returns its PDF. The caller is the hub's handler
        /// thread, so the form gets an STA thread with a message loop of its own.
        /// </summary>
        public string ScanDocument()
        {
            _log.Debug("Inside TwainScanHandler ScanDocument()");
            // Stays empty when the form throws, because the catch only logs.
            string pdfAsBase64 = "";
            var scanThread = new Thread(() =>
            {
                try
                {
                    using (var form = new TwainScanningForm(_fileHandler, _log))
                    {
                        form.ShowDialog();
                        pdfAsBase64 = form.PdfAsBase64;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error while trying scan using TWAIN", ex);
                }
            });
            // Must be called before Start, because setting the apartment of a running thread
            // throws.
            scanThread.SetApartmentState(ApartmentState.STA);
            scanThread.Start();
            // Join makes the scan synchronous, and the value written inside the thread can be read
            // safely after it.
            scanThread.Join();
            return pdfAsBase64;
        }

        public void SelectScanner(IntPtr ctr)
        {
            try
            {
                var twain = new Twain();
                twain.Init(ctr);
                twain.Select();
            }
            catch (Exception ex)
            {
                _log.Error("Error while trying to select TWAIN scanner ", ex);
            }
        }
    }
}
