// ReSharper disable once CheckNamespace
namespace PdfManagerLib
{
    /// <summary>
    /// The PDF library the adapter wraps; no member of it is called yet.
    /// </summary>
    public interface IDebenuPdfLibrary
    {
    }

    /// <summary>
    /// A signature field placed by IPdfDebenuHandler.AddRangeAbsolute; no member of it is called yet.
    /// </summary>
    public class SignatureField
    {
    }
}
