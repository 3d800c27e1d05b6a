/*
 * Exposes the current access token and a way to replace it with a fresh one.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CC4000Loader.Identity
{
    public interface ITokenService
    {
        string Token { get; }
        Task RefreshTokenAsync(CancellationToken cancellationToken);
    }
}
