// Stand-in for the Elrenex backend servers, started by command: serves the answers of a data file on loopback.
using System;
using System.Threading;
using BackendStandIn;

// Usage: dotnet run --project stubs/BackendHost -- [--port 5080] [--data stubs/BackendHost/backend-data.json]
// Stdin: "push <text>" sends <text> to every open websocket; "quit" stops.
int port = 5080;
string data = System.IO.Path.Combine(AppContext.BaseDirectory, "backend-data.json");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--data") data = args[i + 1];
}

using var backend = Backend.Start(port);
backend.Load(data);
backend.Received += r => Console.WriteLine($"{r.Method} {r.Path} {r.OperationName} {r.Variables?.ToString(Newtonsoft.Json.Formatting.None)}");
Console.WriteLine($"Backend stand-in on {backend.BaseUrl} (data {data})");

string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    if (line.StartsWith("push "))
        backend.PushAsync(line.Substring(5)).Wait();
}
if (line == null)
    Thread.Sleep(Timeout.Infinite);
