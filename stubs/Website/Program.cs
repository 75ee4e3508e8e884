// Stand-in for the signing website (a plain replacement, not the real site): its SignalR hub and
// POST api/Files/UploadFiles, bound to 127.0.0.1, printing everything it receives. Lines typed on
// standard input ask a room to scan or to disconnect:
//   scan <roomId> WIA|Twain
//   disconnect <roomId>
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
var app = builder.Build();

var hubPath = app.Configuration["HubPath"]!;
var token = app.Configuration["Token"];
var storeDirectory = Path.GetFullPath(app.Configuration["StoreDirectory"]!);
Directory.CreateDirectory(storeDirectory);

app.MapHub<ScannerHub>(hubPath);

app.MapPost("/api/Files/UploadFiles", (HttpRequest request, List<UploadFile> files) =>
{
    if (request.Headers.Authorization != $"Bearer {token}")
    {
        Console.WriteLine("UploadFiles: refused, wrong bearer token");
        return Results.Unauthorized();
    }
    var stored = files.Select(file =>
    {
        var fileName = $"{DateTime.Now:yyyyMMddHHmmssfff}_{file.fileName}.pdf";
        File.WriteAllBytes(Path.Combine(storeDirectory, fileName), Convert.FromBase64String(file.fileBase64Data));
        Console.WriteLine($"UploadFiles: stored {Path.Combine(storeDirectory, fileName)}");
        return new StoredFile(fileName);
    }).ToList();
    return Results.Json(stored, new JsonSerializerOptions());
});

var hub = app.Services.GetRequiredService<IHubContext<ScannerHub>>();
_ = Task.Run(async () =>
{
    string? line;
    while ((line = Console.ReadLine()) != null)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 3 && words[0] == "scan" && Enum.TryParse(words[2], true, out ScanningMethod method))
            await hub.Clients.Group(words[1]).SendAsync("StartScanning", (int)method);
        else if (words.Length == 2 && words[0] == "disconnect")
            await hub.Clients.Group(words[1]).SendAsync("HubDisconnected");
        else
            Console.WriteLine("Commands: scan <roomId> WIA|Twain, disconnect <roomId>");
    }
});

app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine($"Website stand-in: hub {hubPath}, API /api, files stored in {storeDirectory}"));
app.Run();

public class ScannerHub : Hub
{
    public async Task SetScannerReady(string roomId)
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, roomId);
        Console.WriteLine($"SetScannerReady: room {roomId}");
    }

    public void DataScanned(string roomId, string fileName) => Console.WriteLine($"DataScanned: room {roomId}, file {fileName}");

    public void DesktopClientException(string message) => Console.WriteLine($"DesktopClientException: {message}");
}

public record UploadFile(string fileName, int fileType, string fileBase64Data);

public record StoredFile(string FileName);

public enum ScanningMethod
{
    WIA,
    Twain
}
