/*
 * Asynchronously fetches a Token from the given token endpoint address.
 */
using CC4000Loader.Models;
using System.Threading.Tasks;

namespace CC4000Loader.Identity
{
    public interface ITokenDownloader
    {
        Task<Token> DownloadToken(string tokenEndpoint);
    }
}
