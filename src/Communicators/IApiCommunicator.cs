/*
 * Contract for the license and build operations, so callers can depend on it rather than on the
 * HTTP-based ApiCommunicator.
 */
using CC4000Loader.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CC4000Loader.Communicators
{
    public interface IApiCommunicator
    {
        Task<DatabaseConnectionInfo> CheckIfLicenseIsValidAsync(string licenseKey);
        Task MarkLicenseUsedAsync(string licenseKey);
        Task<string> DownloadZipFromCentralAsync(Build build, string folderLocation);
        Task<IList<Build>> GetBuildsAsync();
    }
}
