using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FileHandler;
using Microsoft.AspNetCore.SignalR.Client;
using Scanner.Handlers;
using ScannerSignerDesktopClient;
using ScannerSignerDesktopClient.Models;
using Xunit;

namespace ScannerSigner.Tests
{
    /// <summary>
    /// The website stand-in, started once for the client tests, with the lines it prints.
    /// </summary>
    public sealed class Website : IDisposable
    {
        public const string Token = "test-token";
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();

        public Website()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            StoreDirectory = TestFiles.NewFolder();

            _process = Process.Start(new ProcessStartInfo("dotnet", $"Website.dll --urls {Url} --Token {Token} --StoreDirectory {StoreDirectory}")
            {
                WorkingDirectory = BuildDirectory("WebsiteDirectory"),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // The handler runs on another thread, so _lines is guarded by the same lock that
            // WaitFor takes. A null Data value marks the end of the output.
            _process.OutputDataReceived += (sender, e) => { lock (_lines) if (e.Data != null) _lines.Add(e.Data); };
            _process.BeginOutputReadLine();
            // Waits for the start-up line so that no client tries to connect before the hub is
            // listening.
            WaitFor("Website stand-in");
        }

        public string Url { get; }
        public string StoreDirectory { get; }

        /// <summary>
        /// First throws when the test assembly carries no AssemblyMetadataAttribute with that key.
        /// </summary>
        public static string BuildDirectory(string key) => typeof(Website).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;

        public void Send(string command) => _process.StandardInput.WriteLine(command);

        /// <summary>
        /// The first line printed that starts with the text, waiting up to a minute for it.
        /// </summary>
        public string WaitFor(string start)
        {
            var deadline = DateTime.Now.AddMinutes(1);
            while (DateTime.Now < deadline)
            {
                lock (_lines)
                {
                    var line = _lines.FirstOrDefault(l => l.StartsWith(start));
                    if (line != null)
                    {
                        // Removing the matched line makes a later wait for the same prefix wait
                        // for a new line. For example, a second "SetScannerReady: room failing"
                        // from the next theory case is not satisfied by the first one.
                        _lines.Remove(line);
                        return line;
                    }
                }
                Thread.Sleep(100);
            }
            // The timeout message lists every line that was printed but not matched, to show what
            // happened instead.
            lock (_lines) throw new TimeoutException($"No line '{start}' in:\n{string.Join("\n", _lines)}");
        }

        public void Dispose()
        {
            _process.Kill();
        }
    }

    public class ClientTests : IClassFixture<Website>
    {
        private readonly Website _website;

        public ClientTests(Website website)
        {
            _website = website;
        }

        /// <summary>
        /// Starts the built program from a copy of its folder, with a WIASettings.xml naming the
        /// scanner folder when one is given, and waits until it has joined the room.
        /// </summary>
        private Process StartClient(string room, string token, string scannerFolder)
        {
            // Each client runs from a fresh copy of the build, so the WIASettings.xml written for
            // one test cannot affect another.
            var folder = TestFiles.NewFolder();
            foreach (var file in Directory.GetFiles(Website.BuildDirectory("ClientDirectory")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            // File.Delete does not throw when the file is absent. When scannerFolder is null the
            // client starts without a settings file, which is the no-scanner case below.
            File.Delete(Path.Combine(folder, "WIASettings.xml"));
            if (scannerFolder != null)
                new WindowsFileHandler().WriteXmldataByType(Path.Combine(folder, "WIASettings.xml"), typeof(WIASettings), new WIASettings { ScannerDeviceId = scannerFolder });

            var startInfo = new ProcessStartInfo("mono", $"ScannerSignerDesktopClient.exe {_website.Url}/scannerHub {_website.Url}/api {room} {token}")
            {
                WorkingDirectory = folder,
                UseShellExecute = false
            };
            // Lets mono resolve Windows-style paths, with backslashes or different letter case,
            // that the client may use.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            var client = Process.Start(startInfo);
            // The scan command is group-addressed, so it is only sent after the client has joined
            // the room.
            _website.WaitFor($"SetScannerReady: room {room}");
            return client;
        }

        private void Disconnect(Process client, string room)
        {
            _website.Send($"disconnect {room}");
            Assert.True(client.WaitForExit(30000), "the client did not end after HubDisconnected");
        }

        [Fact]
        public void ScanAskedByHubIsUploadedAndNamedToRoom()
        {
            // The test expects one PDF page for each size passed, so this folder gives a two-page
            // PDF.
            var client = StartClient("wia", Website.Token, TestFiles.PageFolder(200, 200));

            _website.Send("scan wia WIA");
            var fileName = _website.WaitFor("DataScanned: room wia, file ").Split(' ').Last();

            Assert.Equal(2, TestFiles.PageSizes(File.ReadAllBytes(Path.Combine(_website.StoreDirectory, fileName))).Length);
            Disconnect(client, "wia");
        }

        /// <summary>
        /// A wrong token makes the upload fail with 401, which the client reports as Unauthorized.
        /// Without a chosen scanner nothing is scanned.
        /// </summary>
        [Theory]
        [InlineData("wrong-token", true, "DesktopClientException: Cannot save scanned data on website: Unauthorized")]
        [InlineData(Website.Token, false, "DesktopClientException: No scanned data was found. Please try again")]
        public void FailedScanOrUploadIsToldToHub(string token, bool scannerChosen, string expected)
        {
            var client = StartClient("failing", token, scannerChosen ? TestFiles.PageFolder(200) : null);

            _website.Send("scan failing WIA");

            _website.WaitFor(expected);
            Disconnect(client, "failing");
        }

        [Fact]
        public async Task TwainScanningProcessGivesPdf()
        {
            // Environment variables apply to the whole process, and this test runs the scanner
            // stubs in-process, so the stubs read the folder set here.
            Environment.SetEnvironmentVariable("SCANNER_STUB_FOLDER", TestFiles.PageFolder(100, 200, 300));
            // The connection is never started, because the scan is called directly rather than
            // requested through the hub.
            var connection = new HubConnectionBuilder().WithUrl($"{_website.Url}/scannerHub").Build();
            var context = new ScanningApplicationContext(connection, "twain", $"{_website.Url}/api", Website.Token, new ScannerSignerDesktopClient.Logger());

            var pdf = await context.DoScanningProcess(ScanningMethod.Twain);

            // At 150 dpi, 100 pixels are 48 points: the pages come from the TWAIN source as they are.
            Assert.Equal(new[] { 48, 96, 144 }, Array.ConvertAll(TestFiles.PageSizes(Convert.FromBase64String(pdf)), s => s.Width));
        }

        [Fact]
        public void JsonRoundTrips()
        {
            var json = new ScannerSignerDesktopClient.Json.Json();
            var file = new PdfFile { FileName = "a.pdf", PdfBase64 = "JVBERi0=", ImagesBase64s = new List<string> { "iVBORw0=" } };

            var read = json.Deserialize<PdfFile>(json.Serialize(file));

            // Comparing tuples checks all three values in a single assertion.
            Assert.Equal((file.FileName, file.PdfBase64, "iVBORw0="), (read.FileName, read.PdfBase64, read.ImagesBase64s.Single()));
        }
    }
}
