/*
 * Defines the data shapes exchanged with the website: the upload request body, the file list an
 * upload returns, the scanner info reply, and the enums they use.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ScannerSignerDesktopClient.Models
{
    public class PdfFile
    {
        public string FileName { get; set; }
        public string PdfBase64 { get; set; }
        public List<string> ImagesBase64s { get; set; }
    }
    public class ScannerInfo
    {
        public ScanningMethod ScanningMethod { get; set; }
    }

    public class UploadFileRequestDTO
    {
        /// <summary>
        /// Newtonsoft keeps these lower-case names as the JSON keys when UploadFile serializes the
        /// request.
        /// </summary>
        [Required]
        public string fileName { get; set; }
        [EnumDataType(typeof(FileFormatTypes))]
        [Required]
        public FileFormatTypes fileType { get; set; }
        [Required]
        public string fileBase64Data { get; set; }
    }

    /// <summary>
    /// The scanner driver kind the website asks for in StartScanning.
    /// </summary>
    public enum ScanningMethod
    {
        WIA,
        Twain
    }

    public enum FileFormatTypes
    {
        /// <summary>
        /// Pdf is the only format, and UploadFile always sends it.
        /// </summary>
        Pdf
    }
}
