/*
 * Calls a remote HTTP API to check a license, mark it used, list builds and download a build zip.
 * Every call creates a new TokenMessageHandler and HttpClient on top of the one shared token
 * service, with the base address read from settings. A 401 response therefore triggers a token
 * refresh and a resend inside the handler before this code sees it. Bodies are read with
 * ReadAsJsonAsync, and any failed status becomes an InvalidOperationException. For a 400, the
 * English error text is pulled from the body. The download is written to disk and its SHA-256 is
 * compared with the build's checksum before the path is returned.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CC4000Loader.Helpers;
using CC4000Loader.Identity;
using CC4000Loader.Models;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System;
using CC4000Loader.Extensions;
using System.IO;
using System.IO.Compression;
using System.Security.Authentication;

namespace CC4000Loader.Communicators
{
    public class ApiCommunicator : IApiCommunicator
    {
        #region Consts

        public const string IdentityUser = "YOUR_IDENTITY_USER";
        public const string IdentityPassword = "YOUR_IDENTITY_PASSWORD";
        /// <summary>
        /// Read from application settings on every access, so each new client picks up the current
        /// value.
        /// </summary>
        public static string IdentityUrl => Properties.Settings.Default.IdentityUrl;
        public static string CcApiUrl => Properties.Settings.Default.CcApiUrl;

        #endregion
        #region Fields

        /// <summary>
        /// One token service per instance, so a token refreshed during one call is reused by the
        /// later calls.
        /// </summary>
        private readonly ITokenService _tokenService;

        #endregion
        #region Constructor

        public ApiCommunicator(ITokenDownloader tokenDownloader)
        {
            _tokenService = new TokenService(tokenDownloader);
        }

        #endregion
        #region Services

        /// <summary>
        /// Validates provided Guid token and returns DataAnswer with connection string attribute.
        /// </summary>
        /// <param name="licenseKey">Guid license string</param>
        /// <returns>Database connection information</returns>
        public async Task<DatabaseConnectionInfo> CheckIfLicenseIsValidAsync(string licenseKey)
        {
            // Rejects null, empty or blank keys before any network work.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new System.InvalidOperationException("Provided license key is empty");
            }

            // The relative path is resolved against BaseAddress. If that address has no trailing
            // slash, standard Uri resolution replaces its last segment.
            var requestUri = $"Cc4License/{licenseKey}";
            // The client disposes the handler along with itself, so neither outlives this call.
            using (var messageHandler = new TokenMessageHandler(_tokenService))
            using (var client = new HttpClient(messageHandler))
            {
                client.BaseAddress = new System.Uri(CcApiUrl);

                using (var request = new HttpRequestMessage(HttpMethod.Get, requestUri))
                {
                    var response = await client.SendAsync(request);

                    // A 400 is checked before the general success test so its body can be parsed
                    // for a readable reason.
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        var errorResponse = await response.Content.ReadAsJsonAsync<BadRequest>();
                        // If no error has language code "eng", this yields null and the message
                        // falls back to "Bad request error.".
                        var errorMessage = errorResponse.Errors.FirstOrDefault(e => e.LanguageCode == "eng")?.Text;
                        throw new InvalidOperationException("License check failed. " + (errorMessage ?? "Bad request error."));
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new InvalidOperationException("License check failed. Unexpected error");
                    }

                    // The body is wrapped in a DataAnswer envelope, and only its Data payload goes
                    // back to the caller.
                    var httpResponse = await response.Content.ReadAsJsonAsync<DataAnswer<DatabaseConnectionInfo>>();
                    return httpResponse.Data;
                }
            }
        }

        /// <summary>
        /// Downloads Zip based on Build selected from API.
        /// </summary>
        /// <param name="build">Row from version table</param>
        /// <param name="folderLocation">Directory where we should save Kontor.zip</param>
        /// <returns>Location of Kontor.zip</returns>
        public async Task<string> DownloadZipFromCentralAsync(Build build, string folderLocation)
        {
            // A BuildId of 0 counts as an empty build, the same as null.
            if (build == null || build.BuildId == 0) throw new InvalidOperationException("Build object is emtpy");
            if (string.IsNullOrWhiteSpace(folderLocation)) throw new InvalidOperationException("Folder location is not provided");

            var requestUri = $"Builds/Download/{build.BuildId}";
            using (var messageHandler = new TokenMessageHandler(_tokenService))
            using (var client = new HttpClient(messageHandler))
            {
                client.BaseAddress = new System.Uri(CcApiUrl);

                using (var request = new HttpRequestMessage(HttpMethod.Get, requestUri))
                using (var response = await client.SendAsync(request))
                using (var resposeStream = await response.Content.ReadAsStreamAsync())
                {
                    string fileToWriteTo;
                    if (response.IsSuccessStatusCode)
                    {
                        // The file name is fixed, and FileMode.Create overwrites an existing zip
                        // in that folder.
                        fileToWriteTo = $"{folderLocation}{Path.DirectorySeparatorChar}Kontor.zip";
                        using (var streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
                        {
                            // The write stream is closed when this block ends, so the checksum
                            // below reads the complete file.
                            await resposeStream.CopyToAsync(streamToWriteTo);
                        }

                        // Sha256CheckSum returns lowercase hex without dashes, so build.Sha256
                        // must be in that exact form. The string comparison is case-sensitive, so
                        // an uppercase value always mismatches.
                        var sum = Sha256Helper.Sha256CheckSum(fileToWriteTo);
                        if (build.Sha256 != sum) throw new InvalidOperationException("ZIP Download failed: File checksum mismatch. Try again.");
                    }
                    else
                    {
                        throw new InvalidOperationException("ZIP Download failed: Could not connect with CC5API server.");
                    }

                    response.Content = null;
                    return fileToWriteTo;
                }
            }
        }

        /// <summary>
        /// Returns seeded builds.
        /// </summary>
        public async Task<IList<Build>> GetBuildsAsync()
        {
            using (var messageHandler = new TokenMessageHandler(_tokenService))
            using (var client = new HttpClient(messageHandler))
            {
                client.BaseAddress = new System.Uri(CcApiUrl);

                // The query asks for builds of a single fixed program id.
                using (var request = new HttpRequestMessage(HttpMethod.Get, "Builds?programId=1"))
                {
                    var response = await client.SendAsync(request);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new InvalidOperationException("GetBuilds: Connection to CysaVo server failed.");
                    }

                    // Unlike the license check, the body is read as a bare JSON array of builds,
                    // with no DataAnswer envelope.
                    return await response.Content.ReadAsJsonAsync<List<Build>>();
                }
            }
        }

        /// <summary>
        /// Posts the license key together with the current Windows account so the server records
        /// who used it. On success nothing is read from the response.
        /// </summary>
        public async Task MarkLicenseUsedAsync(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new System.InvalidOperationException("Provided license key is empty");
            }

            var licenseData = new LicenseUse
            {
                LicenseUser = System.Environment.UserDomainName + "\\" + System.Environment.UserName,
                LicenseKey = licenseKey
            };

            using (var messageHandler = new TokenMessageHandler(_tokenService))
            using (var client = new HttpClient(messageHandler))
            {
                client.BaseAddress = new System.Uri(CcApiUrl);

                using (var request = new HttpRequestMessage(HttpMethod.Post, "Cc4License/UseLicenseKey"))
                using (var httpContent = HttpContentHelper.CreateHttpContent(licenseData))
                {
                    request.Content = httpContent;
                    var response = await client.SendAsync(request);

                    // Errors are handled the same way as in CheckIfLicenseIsValidAsync: an English
                    // 400 text if one is present, otherwise a generic failure.
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        var errorResponse = await response.Content.ReadAsJsonAsync<BadRequest>();
                        var errorMessage = errorResponse.Errors.FirstOrDefault(e => e.LanguageCode == "eng")?.Text;
                        throw new InvalidOperationException("License Mark usage failed. " + (errorMessage ?? "Bad request error."));
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new InvalidOperationException("License Mark usage failed. Unexpected error");
                    }
                }
            }
        }

        #endregion
    }
}
