using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace TalviRix.Elder
{
    /// <summary>
    /// Encrypts text for the server with its RSA public key: PKCS#1 v1.5 padding, the UTF-8 bytes
    /// cut into blocks of (key bytes - 11), the cipher blocks joined and base64-encoded. Only the
    /// server holds the private half.
    /// </summary>
    public class RSAHelper
    {
        /// <summary>
        /// The server's public key.
        /// </summary>
        public const string ServerPublicKey = "<RSAKeyValue><Modulus>um+OEu/2UWggtyE7YknbobouUZ6e6qBHXtNIJPCGF/8jUFmkYwk8MeKTVThYNO5ZGRj8TZ3tzY4jyWKcPN+QTvVPVuXk2y1tI64yLaA+Fr5KWxFoM2knTr3TZYJ07zortGI4DNg6CWrTWoX1ypYwW2fq+nh/uuQH8Tw2sLRgkOKrqAIoYWghbLmlIo3T8obFx/+GHyQa/ZdG9HvFfHmQ0iH3OT/RkctQBA75JEOlOAygz3HCR2XrDd7YF4/9iNgiTSJOnZ0rdiDYCArn07yyc3z1ne1f4XTQdqm3Ve7DfL+g0VkrlvAmBvbDwZKY57OhYlckEJ03DzOBUA49jDp1CQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private readonly string publicKeyXml;

        public RSAHelper() : this(ServerPublicKey)
        {
        }

        public RSAHelper(string publicKeyXml)
        {
            this.publicKeyXml = publicKeyXml;
        }

        public string Encrypt(string text)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKeyXml);
                var plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                int block = rsa.KeySize / 8 - 11;
                var cipher = new List<byte>();
                for (int i = 0; i < plain.Length; i += block)
                {
                    var part = new byte[Math.Min(block, plain.Length - i)];
                    Array.Copy(plain, i, part, 0, part.Length);
                    cipher.AddRange(rsa.Encrypt(part, false));
                }
                return Convert.ToBase64String(cipher.ToArray());
            }
        }
    }
}
