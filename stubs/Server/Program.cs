// Stands in for the app's server (the ATeG "sincronia-mobile" web API), which is not available here.
// Start: dotnet run --project stubs/Server -- <data.json> [url]   (url default http://127.0.0.1:80)
using SYSALIX.Garsarel.ATeG.Mobile.Server;

if (args.Length < 1)
{
    Console.Error.WriteLine("uso: dotnet run --project stubs/Server -- <dados.json> [url]");
    return 2;
}

var url = args.Length > 1 ? args[1] : "http://127.0.0.1:80";
var app = ServidorAteg.Criar(args[0], url);
await app.StartAsync();
Console.WriteLine($"[server] {url} ({Path.GetFullPath(args[0])})");
await app.WaitForShutdownAsync();
return 0;
