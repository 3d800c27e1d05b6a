/*
 * Maps the access_token field of the identity server's JSON reply onto AccessToken.
 */
using Newtonsoft.Json;

namespace CC4000Loader.Models
{
    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
