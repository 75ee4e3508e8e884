using System;

namespace Scanner.Interfaces
{
    /// <summary>
    /// One kind of scanner driver: scans the pages into a PDF given as base64, empty when nothing
    /// was scanned.
    /// </summary>
    public interface IScan
    {
        string ScanDocument();
        void SelectScanner(IntPtr ctr);
    }
}
