/*
 * Holds the current access token and replaces it when asked. It downloads a new token from the
 * identity server's connect/token endpoint through the injected downloader.
 */
using System.Threading;
using System.Threading.Tasks;
using CC4000Loader.Communicators;

namespace CC4000Loader.Identity
{
    public class TokenService : ITokenService
    {
        #region Fields

        private readonly ITokenDownloader _tokenDownloader;

        #endregion
        #region Constructor

        public TokenService(ITokenDownloader tokenDownloader)
        {
            _tokenDownloader = tokenDownloader;
        }

        #endregion
        #region Services

        public string Token { get; private set; }

        public async Task RefreshTokenAsync(CancellationToken cancellationToken)
        {
            var token = await _tokenDownloader.DownloadToken(ApiCommunicator.IdentityUrl + "connect/token");
            // Token stays null until the first refresh completes, and each later refresh
            // overwrites it.
            Token = token.AccessToken;
        }

        #endregion
    }
}
