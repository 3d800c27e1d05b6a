/*
 * Gets an access token from the identity server. It posts a password-grant form with the
 * credentials held on ApiCommunicator and reads the JSON reply into a Token.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CC4000Loader.Communicators;
using CC4000Loader.Extensions;
using CC4000Loader.Models;

namespace CC4000Loader.Identity
{
    public class TokenDownloader : ITokenDownloader
    {
        public async Task<Token> DownloadToken(string tokenEndpoint)
        {
            var form = new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", ApiCommunicator.IdentityUser },
                { "password", ApiCommunicator.IdentityPassword }
            };

            // A new HttpClient is made and disposed on each call.
            using (var client = new HttpClient())
            using (var content = new FormUrlEncodedContent(form))
            using (var response = await client.PostAsync(tokenEndpoint, content))
            {
                // A status outside the success range becomes an InvalidOperationException, so a
                // Token is returned only from a successful reply.
                if (!response.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException("Token download failed. Could not connect with identity server.");
                }

                return await response.Content.ReadAsJsonAsync<Token>();
            }
        }
    }
}
