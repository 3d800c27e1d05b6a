/*
 * Deserializes an HTTP response body as JSON straight from its stream with one shared Newtonsoft
 * serializer, with no intermediate string.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;

namespace CC4000Loader.Extensions
{
    public static class HttpClientExtensions
    {
        #region Consts

        private static readonly JsonSerializer JsonSerializer = new JsonSerializer();

        #endregion
        #region Read As Json

        /// <summary>
        /// Default serializer settings apply, so JSON property names match C# properties
        /// case-insensitively.
        /// </summary>
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent httpContent)
        {
            using (var stream = await httpContent.ReadAsStreamAsync())
            using (JsonTextReader jsonTextReader = new JsonTextReader(new StreamReader(stream)))
            {
                return JsonSerializer.Deserialize<T>(jsonTextReader);
            }
        }

        #endregion
    }
}
