/*
 * Chooses the IScan implementation for a ScannerType and hands it the shared IFileHandler and
 * ILog: TwainScanner gives TwainScanHandler, and every other value gives WiaScanHandler.
 */
using FileHandler;
using Logger;
using Scanner.Handlers;
using Scanner.Interfaces;

namespace Scanner
{
    public class ScannerFactory
    {
        private IFileHandler _fileHandler;
        private ILog _log;

        public ScannerFactory(IFileHandler fileHandler, ILog log)
        {
            _fileHandler = fileHandler;
            _log = log;
        }

        public IScan GetScanHandler(ScannerType scannerType)
        {
            if (scannerType == ScannerType.TwainScanner)
                return new TwainScanHandler(_fileHandler, _log);
            return new WiaScanHandler(_fileHandler, _log);
        }
    }
}
