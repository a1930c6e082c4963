/*
 * Builds addressable test content on disk and serves it over HTTP. Each test class gets a unique
 * temp root, and into it a package folder with an assets bundle, a 1000-byte shared bundle and a
 * catalog.json that names both bundles, with their hashes and sizes, for a Cube prefab and a World
 * scene. PackageBytes adds up the two bundle sizes that catalog declares. FileServer then serves
 * the same root on a free loopback port from a background loop until it is disposed, so a test can
 * reach the content by file path or by URL.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Elrenex.Tests.Addr
{
    /// <summary>Test content: a package's catalog and bundles in a temp folder, and a loopback file server.</summary>
    static class AddrContent
    {
        /// <summary>
        /// The "N" GUID gives 32 hex digits with no dashes, so parallel test instances never share
        /// a root; the full path is returned.
        /// </summary>
        public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "elrenex-addr-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>Writes &lt;root&gt;/&lt;package&gt;/catalog.json with a Cube prefab and a World scene in one bundle, plus a shared bundle; returns the catalog path.</summary>
        public static string WritePackage(string root, string package, string sharedName, string sharedHash)
        {
            var dir = Directory.CreateDirectory(Path.Combine(root, package)).FullName;
            // The scene's name carries the package ("World_" + package), so scenes opened from
            // different packages can be told apart.
            var assets = "{\"Assets/Cube.prefab\": {\"name\": \"Cube\", \"children\": [\"Body\"]}, \"Assets/World.unity\": {\"name\": \"World_" + package + "\", \"children\": [\"Floor\"]}}";
            File.WriteAllText(Path.Combine(dir, "assets.bundle"), assets);
            // "{}" plus 998 spaces is exactly 1000 ASCII characters, which matches the size of
            // 1000 the catalog declares for the shared bundle.
            File.WriteAllText(Path.Combine(dir, "shared.bundle"), "{}" + new string(' ', 998));
            // The assets bundle's declared size is assets.Length, which equals its byte count as
            // long as the package name is ASCII.
            var catalog = $@"{{
  ""bundles"": {{
    ""{package}_assets"": {{""file"": ""assets.bundle"", ""hash"": ""hash-{package}"", ""size"": {assets.Length}}},
    ""{sharedName}"": {{""file"": ""shared.bundle"", ""hash"": ""{sharedHash}"", ""size"": 1000}}
  }},
  ""assets"": {{
    ""Cube"": {{""type"": ""GameObject"", ""path"": ""Assets/Cube.prefab"", ""bundles"": [""{package}_assets"", ""{sharedName}""]}},
    ""World"": {{""type"": ""Scene"", ""path"": ""Assets/World.unity"", ""bundles"": [""{package}_assets"", ""{sharedName}""]}}
  }}
}}";
            var path = Path.Combine(dir, "catalog.json");
            File.WriteAllText(path, catalog);
            return path;
        }

        /// <summary>
        /// The sum of the two declared bundle sizes: the assets.bundle length on disk plus the
        /// fixed 1000 of the shared bundle.
        /// </summary>
        public static long PackageBytes(string catalogPath) =>
            new FileInfo(Path.Combine(Path.GetDirectoryName(catalogPath), "assets.bundle")).Length + 1000;
    }

    /// <summary>Serves the files of a folder on 127.0.0.1 (GET and HEAD); ?name=x adds a Content-Disposition file name.</summary>
    sealed class FileServer : IDisposable
    {
        readonly HttpListener listener = new();
        readonly string root;

        public FileServer(string root)
        {
            this.root = root;
            // Binding to port 0 lets the OS pick a free port; the probe is stopped right away so
            // that HttpListener can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // The serve loop runs in the background; the constructor returns as soon as the
            // listener is started.
            _ = Task.Run(Serve);
        }

        public string Url { get; }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, GetContextAsync throws and the loop ends here.
                try { context = await listener.GetContextAsync(); } catch { return; }
                var response = context.Response;
                // The URL path is unescaped and joined to the root, so "/pkg/catalog.json" maps to
                // root/pkg/catalog.json and an unknown path gets a 404.
                var file = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                if (!File.Exists(file))
                {
                    response.StatusCode = 404;
                }
                else
                {
                    var bytes = File.ReadAllBytes(file);
                    var name = context.Request.QueryString["name"];
                    // For example, a query of ?name=named.wav sends attachment;
                    // filename="named.wav", whatever the path's own file name is.
                    if (name != null) response.AddHeader("Content-Disposition", $"attachment; filename=\"{name}\"");
                    response.ContentLength64 = bytes.Length;
                    // A HEAD request gets the Content-Length but no body.
                    if (context.Request.HttpMethod != "HEAD") await response.OutputStream.WriteAsync(bytes);
                }
                response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
