/*
 * Holds scanner settings that are written to and read from XML with XmlSerializer. Each setting is
 * declared after a matching XmlComment property, so the saved file carries a readable note for
 * each value. Defaults come from property initializers and the constructor, and these apply to any
 * element missing from a file being read. PageType reuses WIAHelper's page size enum through the
 * static import.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using static Scanner.Handlers.WIAHelper;

namespace Scanner.Handlers
{
    public class WIASettings
    {
        /// <summary>
        /// The getter builds a new XmlDocument only to create the comment node, and XmlAnyElement
        /// makes the serializer write it into the output. The empty setter lets deserialization
        /// succeed while discarding any comment it reads.
        /// </summary>
        [XmlAnyElement("ScannerNameComment")]
        public XmlComment ScannerNameComment
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateComment("scanner device name");
            }
            set { }
        }
        public string ScannerName { get; set; }
        [XmlAnyElement("PageTypeComment")]
        public XmlComment PageTypeComment
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateComment("Page Type - A4,A5,A6 only");
            }
            set { }
        }

        /// <summary>
        /// XmlSerializer stores the enum by name, such as A4, so a file holding a name other than
        /// A4, A5 or A6 fails to deserialize.
        /// </summary>
        public PageSizeType PageType { get; set; }
        [XmlAnyElement("ScanTypeComment")]
        public XmlComment ScanTypeComment
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateComment("Scanning type - black-and-white = 4, gray-scale = 2, colored = 1 changing this can affect the scanning page size");
            }
            set { }

        }
        /// <summary>
        /// The default 4 is black-and-white in the comment's list.
        /// </summary>
        public int ScanType { get; set; } = 4;
        [XmlAnyElement("DocumentHandlingSelectedComment")]
        public XmlComment DocumentHandlingSelectedComment
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateComment("If you want to scan the document from both sides(only in the scanner need to support this in order to scan) -values { Feeder = 1, Flatbed = 2, Duplex = 4}");
            }
            set { }
        }
        /// <summary>
        /// The default 1 is Feeder in the comment's value list.
        /// </summary>
        public int DocumentHandlingSelected { get; set; } = 1;
        [XmlAnyElement("ResolutionComment")]
        public XmlComment ResolutionComment
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateComment("scanning resolution");
            }
            set { }
        }
        public int Resolution { get; set; } = 150;
        [XmlAnyElement("ScannerDeviceIdComment")]
        public XmlComment ScannerDeviceIdComment
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateComment("Scanner device Id");
            }
            set { }
        }
        public string ScannerDeviceId { get; set; }
        [XmlAnyElement("ThreshholdTypeComment")]
        public XmlComment ThreshholdTypeComment
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateComment("Threshold\r\n             The Threshold property contains the current hardware threshold setting for a device. The WIA minidriver creates and maintains this property.\r\n             You should map values for the Threshold property in a range from 0 through 255. The default value is 128.\r\n             An application sets Threshold to change the hardware threshold value. This value is valid only if the WIA_IPA_DATATYPE property is equal to WIA_DATA_THRESHOLD. If a device does not allow WIA_DATA_THRESHOLD to be changed, it should report the default value of 128.");
            }
            set { }
        }
        /// <summary>
        /// The default 128 is the value the threshold comment names as the usual hardware default.
        /// </summary>
        public int Threshhold { get; set; } = 128;

        /// <summary>
        /// XmlSerializer calls this parameterless constructor before filling properties, so a file
        /// without PageType keeps A4.
        /// </summary>
        public WIASettings()
        {
            PageType = PageSizeType.A4;
            ScannerDeviceId = "";
        }
    }
}
