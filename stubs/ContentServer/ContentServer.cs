// Stand-in for the maker's content server, which can't be had: serves a folder of documents over
// HTTP on 127.0.0.1. The folder is laid out as language/vocation/content type/[area/]document, and
// Features documents lie directly in language/Features. Listings are built from the folder on each
// request, with each document's time as its LastModified.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MarketingMobileApp.Models;
using Newtonsoft.Json;

namespace ContentServer
{
    public class ContentServer : IDisposable
    {
        private readonly string folder;
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Serves the folder on the port, or on a free one when the port is 0.
        /// </summary>
        public ContentServer(string folder, int port = 0)
        {
            this.folder = Path.GetFullPath(folder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(ServeAsync);
        }

        public string Address { get; }

        public static void Main(string[] args)
        {
            using (var server = new ContentServer(args[0], int.Parse(args[1])))
            {
                Console.WriteLine($"Serving {args[0]} at {server.Address}");
                Task.Delay(-1).Wait();
            }
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                using (var response = context.Response)
                {
                    try
                    {
                        await AnswerAsync(context.Request, response);
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                        response.StatusCode = 404;
                    }
                }
            }
        }

        private async Task AnswerAsync(HttpListenerRequest request, HttpListenerResponse response)
        {
            var query = request.QueryString;
            var vocationFolder = Path.Combine(folder, query["language"] ?? "", query["vocation"] ?? "");
            object listing;
            switch (request.Url.AbsolutePath.Split('/')[1])
            {
                case "content-types":
                    listing = Directory.Exists(vocationFolder)
                        ? Directory.GetDirectories(vocationFolder).Select(Path.GetFileName).OrderBy(name => name).ToList()
                        : Enumerable.Empty<string>();
                    break;
                case "assets":
                    var contentTypeFolder = Path.Combine(vocationFolder, query["contentType"] ?? "");
                    listing = Directory.Exists(contentTypeFolder)
                        ? Directory.GetFiles(contentTypeFolder).Select(file => Describe(file, null, query["language"]))
                            .Concat(query["contentType"] == "" ? Enumerable.Empty<MarketingDocument>() : Directory.GetDirectories(contentTypeFolder)
                                .SelectMany(area => Directory.GetFiles(area).Select(file => Describe(file, Path.GetFileName(area), query["language"]))))
                            .ToList()
                        : Enumerable.Empty<MarketingDocument>();
                    break;
                case "documents":
                    var document = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath.Substring("/documents/".Length))));
                    if (!document.StartsWith(folder + Path.DirectorySeparatorChar))
                    {
                        throw new UnauthorizedAccessException();
                    }
                    using (var file = File.OpenRead(document))
                    {
                        await file.CopyToAsync(response.OutputStream);
                    }
                    return;
                default:
                    response.StatusCode = 404;
                    return;
            }
            var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(listing));
            response.ContentType = "application/json";
            await response.OutputStream.WriteAsync(json, 0, json.Length);
        }

        private MarketingDocument Describe(string file, string area, string language) => new MarketingDocument
        {
            DisplayName = Path.GetFileName(file),
            FileName = Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/'),
            Area = area,
            Language = language,
            LastModified = File.GetLastWriteTimeUtc(file)
        };

        public void Dispose() => listener.Stop();
    }
}
