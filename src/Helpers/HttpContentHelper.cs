/*
 * Turns an object into JSON HTTP content by serializing it into a memory stream, rewinding that
 * stream and wrapping it as StreamContent labelled application/json.
 */
using System.IO;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace CC4000Loader.Helpers
{
    public class HttpContentHelper
    {
        public static void SerializeJsonIntoStream(object value, Stream stream)
        {
            // Writes UTF-8 without a byte-order mark. leaveOpen is true so the caller's stream
            // stays usable after the writer is disposed.
            using (var sw = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
            using (var jtw = new JsonTextWriter(sw) { Formatting = Formatting.None })
            {
                var js = new JsonSerializer();
                js.Serialize(jtw, value);
                jtw.Flush();
            }
        }

        public static HttpContent CreateHttpContent(object content)
        {
            // A null object yields null content, not an empty JSON body.
            HttpContent httpContent = null;

            if (content != null)
            {
                var ms = new MemoryStream();
                SerializeJsonIntoStream(content, ms);
                ms.Seek(0, SeekOrigin.Begin);
                httpContent = new StreamContent(ms);
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }

            return httpContent;
        }
    }
}
