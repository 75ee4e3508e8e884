using System;
using System.Threading.Tasks;
using Logger;

namespace ScannerSignerDesktopClient
{
    /// <summary>
    /// Writes each entry as one line on the console, with its time and level.
    /// </summary>
    public class Logger : ILog
    {
        public Task Debug(string message) => Write("DEBUG", message);

        public Task Info(string message) => Write("INFO", message);

        public Task Warn(string message) => Write("WARN", message);

        public Task Error(string message) => Write("ERROR", message);

        public Task Error(string message, Exception exception) => Write("ERROR", $"{message}: {exception}");

        private static Task Write(string level, string message)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}");
            return Task.CompletedTask;
        }
    }
}
