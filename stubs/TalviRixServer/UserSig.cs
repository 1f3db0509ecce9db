// Stand-in for the TalviRix backend: the user signatures the SDK-initialize reply carries for the
// IM and TRTC SDKs, made the usual way (HMAC-SHA256 over the identifier, app id, time and expiry
// with the app's secret key; the JSON zlib-compressed, base64 with URL-safe replacements). The
// app id and secret come from the settings SdkAppId and SdkSecretKey; without a secret, one is
// drawn when the server starts.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TalviRixServer
{
    public class UserSig
    {
        public readonly int SdkAppId;
        private readonly byte[] secret;

        public UserSig(IConfiguration config)
        {
            SdkAppId = int.TryParse(config["SdkAppId"], out var id) && id != 0 ? id : 1400000000;
            var key = config["SdkSecretKey"];
            secret = string.IsNullOrEmpty(key) ? RandomNumberGenerator.GetBytes(32) : Encoding.UTF8.GetBytes(key);
        }

        public string Make(string identifier, int expireSeconds = 86400 * 7)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var content = $"TLS.identifier:{identifier}\nTLS.sdkappid:{SdkAppId}\nTLS.time:{now}\nTLS.expire:{expireSeconds}\n";
            var sig = Convert.ToBase64String(new HMACSHA256(secret).ComputeHash(Encoding.UTF8.GetBytes(content)));
            var json = new JObject
            {
                ["TLS.ver"] = "2.0",
                ["TLS.identifier"] = identifier,
                ["TLS.sdkappid"] = SdkAppId,
                ["TLS.expire"] = expireSeconds,
                ["TLS.time"] = now,
                ["TLS.sig"] = sig,
            }.ToString(Newtonsoft.Json.Formatting.None);
            using var ms = new MemoryStream();
            using (var z = new ZLibStream(ms, CompressionLevel.Optimal))
                z.Write(Encoding.UTF8.GetBytes(json));
            return Convert.ToBase64String(ms.ToArray()).Replace('+', '*').Replace('/', '-').Replace('=', '_');
        }
    }
}
