namespace Scanner
{
    /// <summary>
    /// The driver kind that ScannerFactory builds a handler for.
    /// </summary>
    public enum ScannerType
    {
        Wia,
        TwainScanner
    }
}
