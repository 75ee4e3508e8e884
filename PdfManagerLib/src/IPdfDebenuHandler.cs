using System.Collections.Generic;
using System.Drawing;
// ReSharper disable once CheckNamespace
namespace PdfManagerLib
{
    // ReSharper disable once InconsistentNaming
    public interface IPdfDebenuHandler
    {
        // Basiselemente des Adapters
        IDebenuPdfLibrary DebenuPdfLibrary { get;}

        /// <summary>
        /// Reads the PDF from the given file path; the other members act on the document it loaded.
        /// </summary>
        void Load(string fileName);
        byte[] Save();

        /// <summary>
        /// Places each field at fixed page coordinates.
        /// </summary>
        void AddRangeAbsolute(IEnumerable<SignatureField> fields);
        List<SizeF> GetPageSizes();
    }
}
