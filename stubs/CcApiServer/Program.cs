// Stand-in for the identity server and the CC API on this machine (HttpListener on
// loopback). Under /IdentityServer/ it hands out a fresh random token at connect/token.
// Under /ccApi/ it answers 401 to a call without a token it issued; as a stand-in for
// the licence server it refuses every licence key; it lists the ZIPs named
// <BuildId>_<ProgramVersion>.zip of its folder as builds and sends them.
// Start: CcApiServer.exe <port> <folder of build ZIPs>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CcApiServer
{
    public static class Program
    {
        private const string Refusal = "This stand-in for the licence server accepts no license key.";

        private static readonly HashSet<string> IssuedTokens = new HashSet<string>();

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine($"Serving http://127.0.0.1:{args[0]}/IdentityServer/ and /ccApi/ with the builds of {args[1]}");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string buildFolder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    using (context.Response)
                    {
                        Handle(context.Request, context.Response, buildFolder);
                    }
                }
            });
            return listener;
        }

        private static void Handle(HttpListenerRequest request, HttpListenerResponse response, string buildFolder)
        {
            var path = request.Url.AbsolutePath;
            // This stub issues a token to any POST and ignores grant_type, username and password.
            // A real password-grant token endpoint refuses wrong credentials. Tokens here also
            // never expire, despite expires_in.
            if (request.HttpMethod == "POST" && path == "/IdentityServer/connect/token")
            {
                var bytes = new byte[32];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(bytes);
                }
                var token = Convert.ToBase64String(bytes);
                IssuedTokens.Add(token);
                WriteJson(response, 200, new { access_token = token, token_type = "Bearer", expires_in = 3600 });
                return;
            }

            if (!path.StartsWith("/ccApi/"))
            {
                response.StatusCode = 404;
                return;
            }

            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !IssuedTokens.Contains(authorization.Substring("Bearer ".Length)))
            {
                response.StatusCode = 401;
                return;
            }

            var route = path.Substring("/ccApi/".Length);
            if (route.StartsWith("Cc4License/"))
            {
                WriteJson(response, 400, new { Errors = new[] { new { LanguageCode = "eng", Text = Refusal } } });
            }
            else if (request.HttpMethod == "GET" && route == "Builds")
            {
                WriteJson(response, 200, ListBuilds(buildFolder).Select(b => new { b.BuildId, b.ProgramVersion, b.Sha256 }));
            }
            else if (request.HttpMethod == "GET" && route.StartsWith("Builds/Download/"))
            {
                var file = ListBuilds(buildFolder).FirstOrDefault(b => "Builds/Download/" + b.BuildId == route).File;
                if (file == null)
                {
                    response.StatusCode = 404;
                    return;
                }
                var content = File.ReadAllBytes(file);
                response.ContentType = "application/zip";
                response.OutputStream.Write(content, 0, content.Length);
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private static List<(int BuildId, int ProgramVersion, string Sha256, string File)> ListBuilds(string buildFolder)
        {
            var builds = new List<(int, int, string, string)>();
            foreach (var file in Directory.GetFiles(buildFolder, "*.zip"))
            {
                var match = Regex.Match(Path.GetFileName(file), @"^(\d+)_(\d+)\.zip$");
                if (!match.Success) continue;
                using (var sha256 = SHA256.Create())
                using (var stream = File.OpenRead(file))
                {
                    var sum = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                    builds.Add((int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value), sum, file));
                }
            }
            return builds;
        }

        private static void WriteJson(HttpListenerResponse response, int statusCode, object value)
        {
            var content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            response.StatusCode = statusCode;
            response.ContentType = "application/json";
            response.OutputStream.Write(content, 0, content.Length);
        }
    }
}
