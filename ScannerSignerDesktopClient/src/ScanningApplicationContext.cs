/*
 * Runs the desktop client over a SignalR hub connection. Once started, it registers hub handlers
 * and then tells the hub that the room's scanner is ready. A StartScanning message makes the
 * Scanner library scan with the requested method. A non-empty result is posted as a PDF to the
 * website's Files/UploadFiles endpoint with the bearer token, and the returned file name goes back
 * to the hub as DataScanned. Failures are reported to the hub as DesktopClientException, and
 * HubDisconnected exits the application. Program.LastUse is updated at points of activity.
 */
using System.Windows.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using System.Threading.Tasks;
using Scanner;
using System;
using ScannerSignerDesktopClient.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;

namespace ScannerSignerDesktopClient
{
    /// <summary>
    /// Serves as the WinForms message-loop context, so the process keeps running until the
    /// HubDisconnected handler calls Application.Exit.
    /// </summary>
    public class ScanningApplicationContext : ApplicationContext
    {
        private HubConnection _connection;
        private string _roomId;
        private string _apiUrl;
        private string _jwtToken;
        private Logger _log;
        public ScanningApplicationContext(HubConnection connection, string roomId, string apiUrl, string jwtToken, Logger log)
        {
            _connection = connection;
            _roomId = roomId;
            _apiUrl = apiUrl;
            _jwtToken = jwtToken;

            _log = log;
            // Setup runs off the constructor so the message loop can start; the task is discarded,
            // so a failure is logged here.
            _ = Task.Run(async () =>
            {
                try
                {
                    await ScanningProcess();
                }
                catch (Exception ex)
                {
                    await _log.Error("Setup failed, the client is not ready", ex);
                }
            });
        }

        private async Task ScanningProcess()
        {
            await _log.Info("Before DoScanning");
            Program.LastUse = DateTime.UtcNow;

            // Handlers are registered before announcing readiness, so a StartScanning sent in
            // reply already has a handler.
            ListenToHub();
            await _connection.InvokeAsync("SetScannerReady", _roomId);
        }

        private void ListenToHub()
        {
            // The hub's argument is bound to ScanningMethod. A null or empty scan result is
            // reported to the hub instead of being uploaded.
            _connection.On("StartScanning", async (ScanningMethod scanningMethod) =>
            {
                _log.Info($"in INVOKE_START_SCANNING - method {scanningMethod}");
                Program.LastUse = DateTime.UtcNow;
                string scanResult = await DoScanningProcess(scanningMethod);
                if (string.IsNullOrEmpty(scanResult))
                {
                    await _log.Error($"Scanning failed");
                    await _connection.InvokeAsync("DesktopClientException", "No scanned data was found. Please try again");
                    return;
                }
                await UploadFile(scanResult);

            });

            _connection.On("HubDisconnected", async () =>
            {
                await _log.Info($"request to disconnect process over");
                Application.Exit();
            });
        }


        /// <summary>
        /// Wraps the scan in a one-element list, because the endpoint takes a list and returns a
        /// list of PdfFile. Only the first returned file name is passed to the hub, along with the
        /// room id.
        /// </summary>
        private async Task UploadFile(string scanResult)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _jwtToken);

                await _log.Debug($"Inside ScanningApplicationContext.cs UploadFile(string scanResult). Scan result to 50 places: {scanResult.Substring(0,50)}");

                await _log.Debug($"Client request Authorization header scheme: {client.DefaultRequestHeaders.Authorization.Scheme}");

                UploadFileRequestDTO uploadFileRequest = new UploadFileRequestDTO
                {
                    fileType = FileFormatTypes.Pdf,
                    fileBase64Data = scanResult,
                    fileName = "a"
                };

                List<UploadFileRequestDTO> uploadFilesRequests = new List<UploadFileRequestDTO>
                {
                    uploadFileRequest
                };

                // With Newtonsoft's defaults the enum is written as its number, so the body looks
                // like [{"fileName":"a","fileType":0,"fileBase64Data":"..."}].
                var jsonMessage = JsonConvert.SerializeObject(uploadFilesRequests);
                

                var content = new StringContent(jsonMessage, System.Text.Encoding.UTF8, "application/json");
                
                
                Program.LastUse = DateTime.UtcNow;
                await _log.Debug($"Host Api command: {_apiUrl}/Files/UploadFiles");
                var serverResponse = await client.PostAsync($"{_apiUrl}/Files/UploadFiles", content);

                // On a non-success status, the status code is sent to the hub and logged, and no
                // retry is made.
                if (serverResponse.IsSuccessStatusCode)
                {
                    Program.LastUse = DateTime.UtcNow;
                    var responseString = await serverResponse.Content.ReadAsStringAsync();
                    var response = JsonConvert.DeserializeObject<List<PdfFile>>(responseString);
                    await _connection.InvokeAsync("DataScanned", _roomId, response[0].FileName);
                } else
                {
                    // handle backend error
                    await _connection.InvokeAsync("DesktopClientException", $"Cannot save scanned data on website: {serverResponse.StatusCode}");
                    _log.Error($"Cannot save scanned data on website: {serverResponse.StatusCode}");
                }
            }
        }
        /// <summary>
        /// Reads the scanning method from the website's ScannedDataStore/GetScannerInfo. On a
        /// non-success status it reports to the hub and then throws, so a caller never gets a
        /// default method.
        /// </summary>
        private async Task<ScanningMethod> GetScannerMethod()
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _jwtToken);

                await _log.Debug($"Client request Authorization header scheme: {client.DefaultRequestHeaders.Authorization.Scheme}");
                string address = $"{_apiUrl}/ScannedDataStore/GetScannerInfo";
                await _log.Debug("Making a get request. Server address: " + address);

                var serverResponse = await client.GetAsync(address);

                if (serverResponse.IsSuccessStatusCode)
                {
                    var responseString = await serverResponse.Content.ReadAsStringAsync();
                    var response = JsonConvert.DeserializeObject<ScannerInfo>(responseString);
                    return response.ScanningMethod;

                }

                await _log.Error("Get request failed. Status code: " + serverResponse.StatusCode.ToString());
                await _connection.InvokeAsync("DesktopClientException", $"Cannot save scanned data on website: {serverResponse.StatusCode}");
                throw new Exception($"Cannot save scanned data on Web site: {serverResponse.StatusCode}");
            }
        }
        /// <summary>
        /// Copies GeneralSettings into the static Scanner.ScanSettings before a handler is built,
        /// so each scan uses the current settings. It returns the handler's string as it is, and
        /// UploadFile sends that string as the base64 file data; it may be null or empty.
        /// </summary>
        public async Task<string> DoScanningProcess(ScanningMethod scanningMethod)
        {
            Scanner.ScanSettings.Resolution = GeneralSettings.ScanResolution;
            Scanner.ScanSettings.EvenPageScanning = GeneralSettings.EvenPageScanning;
            Scanner.ScanSettings.SkipSecondPageScan = GeneralSettings.SkipSecondPageScan;
            Scanner.ScanSettings.WorkingDirectory = GeneralSettings.ScanningWorkingDirectory;
            Scanner.ScanSettings.WiaSettingsFilePath = GeneralSettings.WiaSettingsFilePath;

            FileHandler.IFileHandler fileHandler = new FileHandler.WindowsFileHandler();

            ScannerType scannerType = ScannerSelector.GetScannerType(scanningMethod);
            
            ScannerFactory scannerFactory = new ScannerFactory(fileHandler, _log);
            Scanner.Interfaces.IScan scanHandler = scannerFactory.GetScanHandler(scannerType);

            // Only the Twain path selects a device first, passing IntPtr.Zero; other scanner types
            // go straight to ScanDocument.
            switch(scannerType)
            {
                case ScannerType.TwainScanner:
                    scanHandler.SelectScanner(System.IntPtr.Zero);
                    break;            
            }

            Program.LastUse = DateTime.UtcNow;
            var result = scanHandler.ScanDocument();
            if (string.IsNullOrEmpty(result))
            {
                await _log.Info("After DoProcess(), Scanned data is null");
            }
            else
            {
                await _log.Info($"After DoProcess(), Scanned data first 50 chars: {result.Substring(0, 50)}");
            }

            return result;
        }
    }
}
