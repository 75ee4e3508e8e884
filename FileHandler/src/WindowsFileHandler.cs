/*
 * Implements IFileHandler by passing each call straight on to System.IO's File, Directory and
 * Path, to PDFConverter, or to XmlSerializer, so code that takes an IFileHandler, such as
 * PdfHandler and TwainScanHandler, reaches the disk only through it. It keeps no state. The
 * framework methods raise their exceptions unchanged, for example for a missing file, a missing
 * directory or a target that already exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace FileHandler
{
    /// <summary>
    /// IFileHandler over the plain file system.
    /// </summary>
    public class WindowsFileHandler : IFileHandler
    {
        /// <summary>
        /// Creates the file or overwrites it, but the directory has to exist already, which is why
        /// PdfHandler creates its working directory first.
        /// </summary>
        public void WriteAllBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);

        public byte[] ReadAllBytes(string path) => File.ReadAllBytes(path);

        public string ReadAllText(string path, Encoding encoding) => File.ReadAllText(path, encoding);

        public string ReadAllText(string path) => File.ReadAllText(path);

        public bool Exists(string path) => File.Exists(path);

        public bool DirectoryExists(string path) => Directory.Exists(path);

        /// <summary>
        /// Throws IOException when the destination exists; the overload below overwrites it when
        /// overwrite is true.
        /// </summary>
        public void Copy(string sourceFileName, string destFileName) => File.Copy(sourceFileName, destFileName);

        public void Copy(string sourceFileName, string destFileName, bool overwrite) => File.Copy(sourceFileName, destFileName, overwrite);

        public void DeleteFile(string path) => File.Delete(path);

        public void AppendAllText(string path, string msgLine) => File.AppendAllText(path, msgLine);

        /// <summary>
        /// With includeContent false, a directory that still holds entries makes Directory.Delete
        /// throw IOException.
        /// </summary>
        public void DeleteDirectory(string dirPath, bool includeContent) => Directory.Delete(dirPath, includeContent);

        public void Move(string sourceFileName, string destFileName) => File.Move(sourceFileName, destFileName);

        public void ConvertToPdf(string filePath, string targetPath) => PDFConverter.ConvertToPdf(filePath, targetPath);

        /// <summary>
        /// Yields paths lazily as they are enumerated, while GetFiles below collects them all into
        /// an array before returning.
        /// </summary>
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern) => Directory.EnumerateFiles(path, searchPattern);

        public string[] GetFiles(string directoryPath, string searchPath) => Directory.GetFiles(directoryPath, searchPath);

        /// <summary>
        /// Gives null for a root path such as "C:\", so callers that combine the result need a
        /// check.
        /// </summary>
        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public string GetFileName(string path) => Path.GetFileName(path);

        public string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        public string GetFileExtension(string path) => Path.GetExtension(path);

        /// <summary>
        /// True when the path holds none of the characters that Path.GetInvalidPathChars lists; an
        /// empty string gives true and null throws.
        /// </summary>
        public bool IsPathContainsOnlyChars(string path) => path.IndexOfAny(Path.GetInvalidPathChars()) < 0;

        public string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public object ReadXMLData(string path, Type type)
        {
            // The using block closes the reader once Deserialize returns, so the file is not left
            // locked. A document that does not match type makes XmlSerializer throw
            // InvalidOperationException.
            using (var reader = new StreamReader(path))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        public void WriteXmldataByType(string path, Type type, object approvedSigners)
        {
            // StreamWriter creates or truncates the file. The tests write the client's
            // WIASettings.xml through this method.
            using (var writer = new StreamWriter(path))
            {
                new XmlSerializer(type).Serialize(writer, approvedSigners);
            }
        }
    }
}
