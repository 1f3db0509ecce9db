using System;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 云通信允许票据
    /// </summary>
    public class TokenSign
    {
        /// <summary>
        /// 允许票据Id
        /// </summary>
        public int TokenSignId { get;  set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string UserPhone { get; set; }

        /// <summary>
        /// 平台
        /// </summary>
        public string Platform { get; set; }
        
        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 签名
        /// </summary>
        public string UserSign { get; set; }

        /// <summary>
        /// 最后更新
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 空构造函数
        /// </summary>
        public TokenSign()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="userPhone">手机号</param>
        /// <param name="token">token</param>
        /// <param name="userSign">签名</param>
        /// <param name="platform">平台</param>
        public TokenSign(string userPhone, string token, string userSign, string platform)
        {
            UserPhone = userPhone;
            Token = token;
            UserSign = userSign;
            Platform = platform;
            // Local time. TokenSignId is not set here and stays 0.
            UpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="token">token</param>
        /// <param name="userSign">签名</param>
        /// <param name="platform">平台</param>
        public void Update(string token, string userSign, string platform)
        {
            // Token, signature and platform are replaced together and the timestamp is refreshed,
            // so they always belong to the same issue. UserPhone and TokenSignId are left
            // unchanged.
            Token = token;
            UserSign = userSign;
            Platform = platform;
            UpdateTime = DateTime.Now;
        }
    }
}
