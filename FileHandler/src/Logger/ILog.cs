using System;
using System.Threading.Tasks;

namespace Logger
{
    /// <summary>
    /// Log sink handed to the file and scanner classes; the members return a Task so an awaiting
    /// caller can wait for the line to be written.
    /// </summary>
    public interface ILog
    {
        Task Debug(string message);
        Task Info(string message);
        Task Warn(string message);
        Task Error(string message, Exception exception);
    }
}
