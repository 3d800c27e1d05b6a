using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using CC4000Loader.Communicators;
using CC4000Loader.Helpers;
using CC4000Loader.Identity;
using CC4000Loader.Models;
using CC4000Loader.Properties;
using Xunit;

namespace CC4000Loader.Tests
{
    /// <summary>Starts the stand-in server on a free loopback port with two build ZIPs and points the settings at it.</summary>
    public class StandInServer : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder keeps separate runs from sharing build ZIPs. Dispose
        /// deletes the folder with its contents.
        /// </summary>
        public readonly string BuildFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly HttpListener _listener;

        public StandInServer()
        {
            Directory.CreateDirectory(BuildFolder);
            // The names follow the BuildId_ProgramVersion pattern that the server parses, giving
            // build 7 with version 4100 and build 9 with version 4200. Each ZIP holds one
            // CC4000.exe entry whose text is its own name, so the two files and their checksums
            // differ.
            foreach (var name in new[] { "7_4100", "9_4200" })
            {
                using (var zip = ZipFile.Open(Path.Combine(BuildFolder, name + ".zip"), ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("CC4000.exe").Open()))
                {
                    writer.Write(name);
                }
            }

            // Binding to port 0 lets the OS pick a free port. The probe is stopped at once so the
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _listener = CcApiServer.Program.Start(port, BuildFolder);
            Settings.Default["IdentityUrl"] = $"http://127.0.0.1:{port}/IdentityServer/";
            Settings.Default["CcApiUrl"] = $"http://127.0.0.1:{port}/ccApi/";
        }

        public void Dispose()
        {
            // Stops the listener before the folder it serves is deleted.
            _listener.Close();
            Directory.Delete(BuildFolder, true);
        }
    }

    public class ApiCommunicatorTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// Must match the server's Refusal text exactly, since the tests compare whole error
        /// messages.
        /// </summary>
        private const string Refusal = "This stand-in for the licence server accepts no license key.";

        private readonly StandInServer _server;
        private readonly ApiCommunicator _apiCommunicator = new ApiCommunicator(new TokenDownloader());

        public ApiCommunicatorTests(StandInServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task LicenseCheckIsRefused()
        {
            // The server answers any licence call with 400 and one error. The expected message is
            // that error's text after a fixed prefix.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => _apiCommunicator.CheckIfLicenseIsValidAsync("ABCD-1234"));
            Assert.Equal("License check failed. " + Refusal, error.Message);

            // A key of only white space gives its own message, not the server's refusal.
            error = await Assert.ThrowsAsync<InvalidOperationException>(() => _apiCommunicator.CheckIfLicenseIsValidAsync(" "));
            Assert.Equal("Provided license key is empty", error.Message);
        }

        [Fact]
        public async Task UnauthorizedCallFetchesTokenAndRetries()
        {
            var tokenService = new TokenService(new TokenDownloader());
            // The token service starts with no token, so the server answers the first GET with
            // 401. An OK result together with a non-empty Token shows that the handler fetched a
            // token and sent the request again.
            using (var client = new HttpClient(new TokenMessageHandler(tokenService, 0)))
            {
                // The server routes by path only, so the programId query does not change its
                // answer.
                var response = await client.GetAsync(ApiCommunicator.CcApiUrl + "Builds?programId=1");

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.False(string.IsNullOrEmpty(tokenService.Token));
            }
        }

        [Fact]
        public async Task BuildsOfTheFolderAreListed()
        {
            var builds = await _apiCommunicator.GetBuildsAsync();

            // The ids are sorted before comparing, because the server lists the files in whatever
            // order Directory.GetFiles returns them.
            Assert.Equal(new[] { 7, 9 }, builds.Select(b => b.BuildId).OrderBy(id => id));
            var build = builds.Single(b => b.BuildId == 9);
            Assert.Equal(4200, build.ProgramVersion);
            // The server sends lowercase hex, so this equality also requires Sha256Helper to
            // return that form.
            Assert.Equal(Sha256Helper.Sha256CheckSum(Path.Combine(_server.BuildFolder, "9_4200.zip")), build.Sha256);
        }

        [Fact]
        public async Task ZipIsDownloadedAndChecked()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                var build = (await _apiCommunicator.GetBuildsAsync()).Single(b => b.BuildId == 7);

                var zipLocation = await _apiCommunicator.DownloadZipFromCentralAsync(build, folder);

                // The ZIP is saved under the fixed name Kontor.zip in the given folder, not under
                // the server's file name.
                Assert.Equal(Path.Combine(folder, "Kontor.zip"), zipLocation);
                Assert.Equal(File.ReadAllBytes(Path.Combine(_server.BuildFolder, "7_4100.zip")), File.ReadAllBytes(zipLocation));

                // A checksum of "0" cannot match, so the same download now fails on the check.
                build.Sha256 = "0";
                var error = await Assert.ThrowsAsync<InvalidOperationException>(() => _apiCommunicator.DownloadZipFromCentralAsync(build, folder));
                Assert.Equal("ZIP Download failed: File checksum mismatch. Try again.", error.Message);

                // No ZIP named 8_ exists, so the server answers 404, and the error speaks of the
                // connection rather than the checksum.
                build.BuildId = 8;
                error = await Assert.ThrowsAsync<InvalidOperationException>(() => _apiCommunicator.DownloadZipFromCentralAsync(build, folder));
                Assert.Equal("ZIP Download failed: Could not connect with CC5API server.", error.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task LicenseMarkUsageIsRefused()
        {
            // Marking a key as used is refused with the same server text under its own prefix.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => _apiCommunicator.MarkLicenseUsedAsync("ABCD-1234"));
            Assert.Equal("License Mark usage failed. " + Refusal, error.Message);
        }
    }
}
