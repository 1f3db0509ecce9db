// Stand-in for the TalviRix backend: undoes what the client's RSAHelper does to the login data.
// Convention (TalviRix.Elder.HttpServer): the login object's JSON, its UTF-8 bytes encrypted with
// the public key (RSA, PKCS#1 v1.5) in blocks whose ciphertexts are joined, sent as base64 in the
// body {"data":"<base64>"}. The private half of the key pair lives only here.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TalviRixServer
{
    public static class LoginCrypto
    {
        private const string PrivateKeyXml = "<RSAKeyValue><Modulus>um+OEu/2UWggtyE7YknbobouUZ6e6qBHXtNIJPCGF/8jUFmkYwk8MeKTVThYNO5ZGRj8TZ3tzY4jyWKcPN+QTvVPVuXk2y1tI64yLaA+Fr5KWxFoM2knTr3TZYJ07zortGI4DNg6CWrTWoX1ypYwW2fq+nh/uuQH8Tw2sLRgkOKrqAIoYWghbLmlIo3T8obFx/+GHyQa/ZdG9HvFfHmQ0iH3OT/RkctQBA75JEOlOAygz3HCR2XrDd7YF4/9iNgiTSJOnZ0rdiDYCArn07yyc3z1ne1f4XTQdqm3Ve7DfL+g0VkrlvAmBvbDwZKY57OhYlckEJ03DzOBUA49jDp1CQ==</Modulus><Exponent>AQAB</Exponent><P>6JqX0HSA9pD0xi4SVJycvb5CrvW5LCNXKQOspMzZBepRu/IRPq4/QJ5aOz+CwqmTgUEPj+WHk6ggIQDEYjnK4b2saNvnSXxyj+pF0uY74Yiry4PzLEGi6EjEr3tlCFBDUIDEw7c0bS2szpkFneiDWeqJlxtjaJ0IF9/ecuwniS8=</P><Q>zTApSpq408fQnJzEIhRTKWYrkVvdMFORrTSSD8BQsOMQH+g7lwIJzBe2u1xCIsyRCPiC/FnrBKN0jX2ABfeSRKq1uqYXArDIZ+Ng6y07ahiecp1gMwGot3MvTxO7abgtfxaq+P19gKP5PJjh/3wNfJQIPz71gSJ4/xZzYFSm50c=</Q><DP>FqME50qPSm+tAqR1MDrVnjmn77MGRF9kGh+7a4ZsEIFPVwUl3H3EthszGNUDesJaEpgsVYq2+Q3BorSaaBzLu9BjuQi9p48u7waTqQSzCy3r2jCLN+FjY0vBqHpPyNFW27zMaWeo+H8bdDe8LjP0pImIvmXx9LpjkT8+PNzytA0=</DP><DQ>BDhtYP91tcVyYQZIcnsAiuVzF/ZPwmK1qF5gcrp97mV9O2rHbv+3u97w/0GSiqyyfwC9kPs4fkvuZcqjC3xgIdFxE3m/F2sTdC+VGsE/a5s+BxV9mQ77rWpNGs9JF4+WP/rzYVO1dSPqSHjMjTi7/kf9M2/UFOfknTqU/PJAzJk=</DQ><InverseQ>5hs65/Zl3Y3j+aaOjI1eAjvMeUIxa8Im+9JyNaK3eRPuQZo9EBGV/txUcJzXEjaEGBvs/8A97gXveXeBlorMQE+s6mGmE58PLdniHsuQfqOCx47PVQjpRivJ49/zfznP7OzM4Mvue6OHkLv758ZEOQqz8BY1BWLxDC2QyI7JE14=</InverseQ><D>ApcAhwxrHfMvjfVNBeIdkvMrJ/PnV6SljF1GNOOPRhx20riFq0dT9r1wnoM+qaP5L0gRksjaDNXBcxxTkn6CJ30KfrW8c1VmNrpGW18ZsOcwngmkqoVdCAYxcZXzJrLM+J+33gKci8gk6q6bUEnva6JxH5mc7KCBgiOVmIICjwCqnONsDY0A2KrqYQP2RhSUDMgJcczBemcVJqHfVY1Rns9F+HbkcnWEydVfFtZSUGp3WQ2iV1BVNGDwKWXLZU1OdbCigkSEUlbr9OOyg/rZOs8WWjzDCKKgP3e9Liw5JXLfpS/nXAbRPd+Ply9UEk/haz79nV9fIF3lUraZvQJ7IQ==</D></RSAKeyValue>";

        private static readonly RSA Key = CreateKey();

        private static RSA CreateKey()
        {
            var rsa = RSA.Create();
            rsa.FromXmlString(PrivateKeyXml);
            return rsa;
        }

        /// <summary>The login object that the client encrypted into the body's "data".</summary>
        public static JObject Open(JToken body)
        {
            var plain = Decrypt((string)(body as JObject)?["data"]);
            return plain == null ? new JObject() : JObject.Parse(plain);
        }

        /// <summary>The plain text of base64 ciphertext, or null when the text is not that.</summary>
        public static string Decrypt(string text)
        {
            byte[] data;
            try { data = Convert.FromBase64String(text ?? ""); }
            catch (FormatException) { return null; }
            int block = Key.KeySize / 8;
            if (data.Length == 0 || data.Length % block != 0) return null;
            try
            {
                var plain = new List<byte>();
                for (int i = 0; i < data.Length; i += block)
                    plain.AddRange(Key.Decrypt(data.AsSpan(i, block).ToArray(), RSAEncryptionPadding.Pkcs1));
                return Encoding.UTF8.GetString(plain.ToArray());
            }
            catch (CryptographicException) { return null; }
        }
    }
}
