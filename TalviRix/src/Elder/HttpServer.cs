using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace TalviRix.Elder
{
    /// <summary>
    /// Synchronous posts of login data. Convention shared with the server: the data object is
    /// serialized to JSON with Newtonsoft, that JSON is encrypted with the RSAHelper, and the
    /// request body is the JSON <c>{"data":"&lt;base64&gt;"}</c> (application/json); the reply is
    /// plain JSON deserialized into T.
    /// </summary>
    public class HttpServer
    {
        private readonly RSAHelper rsaHelper;

        public HttpServer(RSAHelper rsaHelper)
        {
            this.rsaHelper = rsaHelper;
        }

        /// <exception cref="WebException">The server cannot be reached or does not answer 2xx.</exception>
        [Obsolete]
        public T PostDicData<T>(string url, object data)
        {
            var body = JsonConvert.SerializeObject(new { data = rsaHelper.Encrypt(JsonConvert.SerializeObject(data)) });
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(body);
            using (var stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
        }
    }
}
