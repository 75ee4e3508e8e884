/*
 * Runs one TWAIN scan session in a window and turns the scanned pages into a base64 PDF. When the
 * form is shown, it disables itself, registers as an application message filter and asks the
 * source to acquire. TWAIN replies then arrive as window messages through PreFilterMessage. On
 * TransferReady it reads the page bitmaps, may keep only every other page, and stores the PDF in
 * PdfAsBase64. The _inProcess flag, shared by the Shown handler and EndingScan, makes sure the
 * filter is added and removed once per session, and every command except DeviceEvent closes the
 * form.
 */
using FileHandler;
using Logger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TwainLib;
using TwainScennerTesting;

namespace Scanner
{
    /// <summary>
    /// an obsolete class for scanning TWAIN type devices
    /// </summary>
    public class TwainScanningForm : Form, IMessageFilter
    {
        private ILog _log;
        private IFileHandler _fileHandler;

        Twain _tw;
        /// <summary>
        /// Holds the bitmaps of the latest transfer. It is cleared at the start of each
        /// TransferReady and its bitmaps are disposed once the PDF is built.
        /// </summary>
        List<Bitmap> _images;

        /// <summary>
        /// Set only in the TransferReady path, so it stays null when the scan is cancelled, closed
        /// or fails.
        /// </summary>
        public string PdfAsBase64 { get; set; }
        public string PdfAsFileName { get; set; }

        private IContainer components = null;

        public TwainScanningForm(IFileHandler fileHandler, ILog log)
        {
            InitializeComponent();
            _log = log;
            _fileHandler = fileHandler;
            _tw = new Twain();
            _images = new List<Bitmap>();
            // Reading Handle forces the window handle to be created, so the source has a window to
            // post its messages to.
            _tw.Init(Handle);

            _workingDirectory = Scanner.ScanSettings.WorkingDirectory;
            // The directory is created up front because the same setting is later passed to
            // PdfHandler when the PDF is built.
            if (!_fileHandler.DirectoryExists(_workingDirectory))
            {
                _log.Warn($"Working Directory does not exist. creating directory {_workingDirectory} ");
                _fileHandler.CreateDirectory(_workingDirectory);
            }
        }

        /// <summary>
        /// from interface IMessageFiler
        /// the way that twain messaages interact with the scanner
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public bool PreFilterMessage(ref Message m)
        {
            // Not marks a message that has nothing to do with TWAIN; returning false lets normal
            // dispatch handle it.
            TwainCommand cmd = _tw.PassMessage(ref m);
            if (cmd == TwainCommand.Not)
                return false;

            switch (cmd)
            {
                case TwainCommand.CloseRequest:
                {
                    EndingScan();
                    _tw.CloseSrc();
                    Close();
                    break;
                }
                case TwainCommand.CloseOk:
                {
                    EndingScan();
                    _tw.CloseSrc();
                    Close();
                    break;
                }
                case TwainCommand.DeviceEvent:
                {
                    break;
                }
                case TwainCommand.TransferReady:
                {
                    _images.Clear();
                    var dibPtr = _tw.TransferPictures();
                    // The session ends before the slow conversion, so the filter is removed and no
                    // further TWAIN messages are handled meanwhile.
                    EndingScan();
                    _tw.CloseSrc();
                    int step = 1;
                    int startIndex = 0;

                    if (ScanSettings.SkipSecondPageScan) //skip even scanning
                    {
                        step = 2;
                        //since the even page's index is the page - 1 (because we are starting from 0), even pages start from index 1
                        if (ScanSettings.EvenPageScanning) 
                        {
                            startIndex = 1;
                        }
                    }                   
                    
                    // With SkipSecondPageScan set, every other transferred page is kept. For 6
                    // pages, EvenPageScanning keeps indices 1, 3 and 5 (pages 2, 4 and 6);
                    // otherwise it keeps 0, 2 and 4. Without the setting, every page is kept.
                    for (int i = startIndex; i < dibPtr.Count; i+=step)
                    {
                        // The handle is locked to get a pointer to the page's DIB. It is unlocked
                        // right after the bitmap is built from it and is freed in the next loop.
                        var dip = Twain.GlobalLock((IntPtr)dibPtr[i]);
                        var bitmap = DibToImage.WithStream(dip);
                        
                        Twain.GlobalUnlock(dip);

                        _images.Add(bitmap);

                    }
                    // The source hands over every page's memory, kept or skipped, to be freed here.
                    foreach (IntPtr dibHandle in dibPtr)
                    {
                        Twain.GlobalFree(dibHandle);
                    }

                    PdfHandler ph = new PdfHandler(_fileHandler, _log);
                    // The bitmaps are disposed only after this call, because the conversion reads
                    // them.
                    PdfAsBase64 = ph.FromBitmapListToBase64Process(_images, ScanSettings.WorkingDirectory, true);
                    
                    foreach (var b in _images)
                    {
                        b.Dispose();
                    }

                    // The caller can read PdfAsBase64 once the form has closed.
                    Close();

                    break;
                }
                case TwainCommand.Null:
                {
                    EndingScan();
                    _tw.CloseSrc();
                    Close();
                    break;
                }
            }
            // True marks the message as consumed, DeviceEvent included.
            return true;
        }
        /// <summary>
        /// the end of scanning process
        /// </summary>
        private void EndingScan()
        {
            // The guard lets the exception path call this even when the filter was never added,
            // and it keeps a second call from doing anything.
            if (_inProcess)
            {
                _log.Info("Ending scan");
                Application.RemoveMessageFilter(this);
                _inProcess = false;
                Enabled = true;
                Activate();
            }
        }
        /// <summary>
        /// TWAIN
        /// </summary>
        private bool _inProcess;
        private string _workingDirectory;

        private void ScanningForm_Shown(object sender, EventArgs e)
        {
            try
            {
                if (!_inProcess)
                {
                    // Disabling the form blocks user input while the source's own dialog runs.
                    // EndingScan re-enables it.
                    Enabled = false;
                    _inProcess = true;
                    Application.AddMessageFilter(this);
                }                    
                // Acquire only starts the scan; its result comes back later as messages handled by
                // PreFilterMessage.
                _tw.Acquire();
            }
            catch (Exception ex)
            {
                // On failure the session, the source and the form are all shut down, leaving
                // PdfAsBase64 null.
                _log.Error($"Error in scanning form ", ex);
                EndingScan();
                _tw.CloseSrc();
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // TwainScanningForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Name = "TwainScanningForm";
            Text = "Scanning process..";
            Shown += new System.EventHandler(ScanningForm_Shown);
            ResumeLayout(false);


        }

        #endregion
    }
}
