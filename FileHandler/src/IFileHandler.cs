/*
 * Declares a FileType enum and the IFileHandler contract. The contract groups file and directory
 * operations, path helpers, PDF conversion and reading or writing XML data by Type. Callers can
 * depend on this interface instead of on a concrete file system.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FileHandler
{
    public enum FileType
    {
        /// <summary>
        /// NoSet is the zero value, so an unassigned FileType field reads as NoSet.
        /// </summary>
        NoSet = 0,
        WindowsFileHandler,
        EncryptFileHandler
    }

    public interface IFileHandler
    {
        void WriteAllBytes(string path, byte[] bytes);
        byte[] ReadAllBytes(string path);
        string ReadAllText(string path, Encoding encoding);
        string ReadAllText(string path);
        bool Exists(string path);
        bool DirectoryExists(string path);
        void Copy(string sourceFileName, string destFileName);
        /// <summary>
        /// Like the two-argument overload, but the flag states whether an existing destination may
        /// be replaced.
        /// </summary>
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        void DeleteFile(string path);
        /// <summary>
        /// Appends the text as given; callers that write lines add the line break themselves.
        /// </summary>
        void AppendAllText(string path, string msgLine);
        void DeleteDirectory(string dirPath, bool includeContent);
        void Move(string sourceFileName, string destFileName);
        void ConvertToPdf(string filePath, string targetPath);
        IEnumerable<string> EnumerateFiles(string path, string searchPattern);
        string[] GetFiles(string directoryPath, string searchPath);
        string GetDirectoryName(string path);
        void CreateDirectory(string path);
        string GetFileName(string path);
        string GetFileNameWithoutExtension(string path);
        string GetFileExtension(string path);
        bool IsPathContainsOnlyChars(string path);
        string Combine(string path1, string path2);
        /// <summary>
        /// The result is typed object, so callers cast it to the type they pass.
        /// </summary>
        object ReadXMLData(string path, Type type);
        void WriteXmldataByType(string path, Type type, object approvedSigners);
    }
}
