/*
 * Appends state lines to a text file under a root directory, with one file per day, and creates
 * the directory when it is missing. Failures are logged instead of thrown. One lock covers
 * directory creation and the append, so threads sharing an instance do not interleave them.
 */
using System;
using FileHandler;
using Logger;

namespace FileHandler
{
    public class StateFileWriter : IStateFileWriter
    {
        private ILog _log;
        private IFileHandler _fileHandler;
        private object _mutex;
        private string _rootPath;

        public StateFileWriter(ILog log, IFileHandler fileHandler, string rootPath)
        {
            _log = log;
            _fileHandler = fileHandler;
            _mutex = new object();
            _rootPath = rootPath;
        }

        public void WriteState(string msgLine)
        {
            try
            {
                // Turns a literal backslash followed by t into a real tab character.
                if (msgLine.Contains("\\t"))
                    msgLine = msgLine.Replace("\\t", "\t");

                lock (_mutex)
                {
                    if (!_fileHandler.DirectoryExists(_rootPath))
                    {
                        _fileHandler.CreateDirectory(_rootPath);
                    }

                    var fileName = GetFileName();
                    // The line break is added here because AppendAllText writes text exactly as
                    // given.
                    _fileHandler.AppendAllText(fileName, msgLine + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                // A null msgLine also ends here, since Contains throws on it.
                _log.Error($"Failed to write file state to {_rootPath}, state {msgLine}", ex);
            }
        }

        private string GetFileName()
        {
            // The ddMMyyyy stamp uses local time, so lines written after midnight go to a new
            // file.
            return _fileHandler.Combine(_rootPath, $"Monitor_{DateTime.Now.ToString("ddMMyyyy")}.txt");
        }
    }
}
