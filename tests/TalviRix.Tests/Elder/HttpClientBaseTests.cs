using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MeldaVex.DapperFramework.Entity;
using Newtonsoft.Json.Linq;
using TalviRix.Elder;
using TalviRix.Framework.Exceptions;
using Xunit;

namespace TalviRix.Tests.Elder
{
    public class HttpClientBaseTests
    {
        private class Client : HttpClientBase
        {
            public Client(string api) : base(new Uri(api), "ws://127.0.0.1:1/socket/Connect") { }

            public void SignIn(string token) => TalviRixUser = new TalviRix_User { Token = token };

            public Task<Root> Post(string url, object body) => PostAsync<Root>(url, body);
        }

        [Fact]
        public async Task Requests_carry_the_token_once_a_user_is_set()
        {
            using (var server = new Loopback())
            {
                var client = new Client(server.Address);
                var served = server.Serve("{\"statusCode\":\"0\"}");
                Assert.Equal("0", (await client.Post("api/TalviRix/TalviRixLogin/send", new { userPhone = "1" })).StatusCode);
                var first = await served;
                Assert.Equal("/api/TalviRix/TalviRixLogin/send", first.Path);
                Assert.Null(first.Authorization);
                Assert.Equal("1", (string)JObject.Parse(first.Body)["userPhone"]);

                client.SignIn("tok-1");
                served = server.Serve("{\"statusCode\":\"0\"}");
                await client.Post("api/TalviRix/TalviRixMeeting/metting", "");
                Assert.Equal("Bearer tok-1", (await served).Authorization);
            }
        }

        private static string Decrypt(RSACryptoServiceProvider key, string base64)
        {
            var cipher = Convert.FromBase64String(base64);
            var plain = new List<byte>();
            for (int i = 0; i < cipher.Length; i += key.KeySize / 8)
            {
                var block = new byte[key.KeySize / 8];
                Array.Copy(cipher, i, block, 0, block.Length);
                plain.AddRange(key.Decrypt(block, false));
            }
            return Encoding.UTF8.GetString(plain.ToArray());
        }

        [Fact]
        public void RSAHelper_output_decrypts_with_the_private_key_across_blocks()
        {
            using (var key = new RSACryptoServiceProvider(2048))
            {
                var text = new string('会', 300); // 900 UTF-8 bytes: four blocks of 245
                Assert.Equal(text, Decrypt(key, new RSAHelper(key.ToXmlString(false)).Encrypt(text)));
            }
        }

        [Fact]
        public async Task PostDicData_sends_the_encrypted_json_and_a_non_0_status_throws()
        {
            using (var key = new RSACryptoServiceProvider(2048))
            using (var server = new Loopback())
            {
                dynamic postData = new ExpandoObject();
                postData.userPhone = "13800000001";
                postData.pwd = MD5Helper.MakeSign("123456");
                var served = server.Serve("{\"statusCode\":\"U00002\",\"statusMessage\":\"用户名密码错误\"}");

#pragma warning disable CS0612
                ResponseResult<TalviRix_User> result = new HttpServer(new RSAHelper(key.ToXmlString(false)))
                    .PostDicData<ResponseResult<TalviRix_User>>(server.Address + "api/TalviRix/TalviRixLogin/login", postData);
#pragma warning restore CS0612

                var login = JObject.Parse(Decrypt(key, (string)JObject.Parse((await served).Body)["data"]));
                Assert.Equal("13800000001", (string)login["userPhone"]);
                Assert.Equal("e10adc3949ba59abbe56e057f20f883e", (string)login["pwd"]);
                var ex = Assert.Throws<HttpResposeStatusException>(() => result.EnsureSuccessStatusCode());
                Assert.Equal("U00002", ex.StatusCode);
                Assert.Equal("用户名密码错误", ex.Message);
                result.statusCode = "0";
                result.EnsureSuccessStatusCode();
            }
        }
    }
}
