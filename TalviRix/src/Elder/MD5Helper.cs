using System.Security.Cryptography;
using System.Text;

namespace TalviRix.Elder
{
    public static class MD5Helper
    {
        /// <summary>
        /// The lower-case hex MD5 of the UTF-8 bytes of input; passwords are sent as this sign.
        /// </summary>
        public static string MakeSign(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
