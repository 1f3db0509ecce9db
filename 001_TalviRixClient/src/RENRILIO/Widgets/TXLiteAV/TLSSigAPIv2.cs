using System;
using System.Security.Cryptography;
using System.Text;

namespace RENRILIO.Widgets.TXLiteAV
{
    /// <summary>
    /// Computes a user signature (userSig) for an application: the user id, the application id, the
    /// issue time and the lifetime, signed with HMAC-SHA256 under the application's secret key, in
    /// URL-safe base64.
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
            long time = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            string content = "TLS.identifier:" + identifier + "\n"
                + "TLS.sdkappid:" + sdkappid + "\n"
                + "TLS.time:" + time + "\n"
                + "TLS.expire:" + expireTime + "\n";
            string sig;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                sig = Convert.ToBase64String(hmac.ComputeHash(Util.Latin1.GetBytes(content)));
            }
            string doc = content + "TLS.sig:" + sig + "\n";
            return Convert.ToBase64String(Util.Latin1.GetBytes(doc)).Replace('+', '*').Replace('/', '-').Replace('=', '_');
        }
    }
}
