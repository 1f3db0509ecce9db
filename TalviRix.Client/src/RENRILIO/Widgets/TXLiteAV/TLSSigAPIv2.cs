using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace RENRILIO.Widgets.TXLiteAV
{
    /// <summary>
    /// Computes a user signature (userSig, version 2.0): HMAC-SHA256 over the user id, the application
    /// id, the issue time and the lifetime under the application's secret key, carried with those
    /// fields in zlib-compressed JSON, in base64 with '+', '/', '=' replaced by '*', '-', '_'.
    /// </summary>
    public class TLSSigAPIv2
    {
        private readonly uint sdkappid;
        private readonly string key;

        public TLSSigAPIv2(uint sdkappid, string key)
        {
            this.sdkappid = sdkappid;
            this.key = key;
        }

        /// <summary>
        /// Signs identifier (a UTF-8 byte string, see Util.UTF16To8) for expireTime seconds from now.
        /// </summary>
        public string GenSig(string identifier, int expireTime)
        {
            var id = Encoding.UTF8.GetString(Util.Latin1.GetBytes(identifier));
            long time = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            string content = $"TLS.identifier:{id}\nTLS.sdkappid:{sdkappid}\nTLS.time:{time}\nTLS.expire:{expireTime}\n";
            string sig;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                sig = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(content)));
            }
            var json = new JObject
            {
                ["TLS.ver"] = "2.0",
                ["TLS.identifier"] = id,
                ["TLS.sdkappid"] = sdkappid,
                ["TLS.expire"] = expireTime,
                ["TLS.time"] = time,
                ["TLS.sig"] = sig,
            }.ToString(Newtonsoft.Json.Formatting.None);
            return Convert.ToBase64String(ZlibCompress(Encoding.UTF8.GetBytes(json))).Replace('+', '*').Replace('/', '-').Replace('=', '_');
        }

        /// <summary>zlib stream: 2-byte header, deflate data, Adler-32 of the input (big-endian).</summary>
        private static byte[] ZlibCompress(byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteByte(0x78);
                ms.WriteByte(0x9C);
                using (var deflate = new DeflateStream(ms, CompressionLevel.Optimal, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                uint a = 1, b = 0;
                foreach (var d in data)
                {
                    a = (a + d) % 65521;
                    b = (b + a) % 65521;
                }
                uint adler = (b << 16) | a;
                ms.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
                return ms.ToArray();
            }
        }
    }
}
