/*
 * HTTP pipeline stage that puts a bearer token on each request. On a 401 it disposes the response,
 * waits, asks the token service for a refresh and resends the same request. It owns a new
 * HttpClientHandler as its inner handler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using CC4000Loader.Identity;

namespace CC4000Loader.Helpers
{
    public class TokenMessageHandler : DelegatingHandler
    {
        #region Fields

        private readonly ITokenService _tokenService;
        private readonly int _retryTimeMs;
        private readonly int _retryLimit;

        #endregion
        #region Constructor

        /// <summary>
        /// With the defaults (1000 ms wait, 10 retries), a request is sent at most 11 times and
        /// waits about 10 seconds in total.
        /// </summary>
        public TokenMessageHandler(ITokenService tokenService, int retryTimeMs = 1000, int retryLimit = 10)
            : base(new HttpClientHandler())
        {
            _tokenService = tokenService;
            _retryLimit = retryLimit;
            _retryTimeMs = retryTimeMs;
        }

        #endregion
        #region Overrides

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
          CancellationToken cancellationToken)
        {
            var retryCount = 0;
            HttpResponseMessage response;
            while (true)
            {
                // The header is set again on every attempt so that a refreshed token replaces the
                // rejected one.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _tokenService.Token);
                response = await base.SendAsync(request, cancellationToken);

                // Once the retry limit is reached, the last 401 response is returned to the caller
                // instead of being thrown.
                if (response.StatusCode != HttpStatusCode.Unauthorized || retryCount >= _retryLimit)
                {
                    break;
                }

                response.Dispose();
                await Task.Delay(_retryTimeMs, cancellationToken);
                await _tokenService.RefreshTokenAsync(cancellationToken);
                retryCount++;
            }

            return response;
        }

        #endregion
    }
}
