using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.AspNetCore.SignalR.Client;

namespace ScannerSignerDesktopClient
{
    public static class Program
    {
        /// <summary>
        /// When the client last did something for the room.
        /// </summary>
        public static DateTime LastUse;

        /// <summary>
        /// Joins the room on the website's hub and scans on its requests until it sends
        /// HubDisconnected.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: ScannerSignerDesktopClient.exe <hub url> <api url> <room id> <token>");
                return;
            }
            string hubUrl = args[0], apiUrl = args[1], roomId = args[2], token = args[3];
            var log = new Logger();

            var connection = new HubConnectionBuilder()
                .WithUrl(hubUrl, options => options.AccessTokenProvider = () => Task.FromResult(token))
                .Build();
            connection.StartAsync().GetAwaiter().GetResult();
            log.Info($"Connected to {hubUrl} for room {roomId}");

            Application.Run(new ScanningApplicationContext(connection, roomId, apiUrl, token, log));
            connection.StopAsync().GetAwaiter().GetResult();
        }
    }
}
