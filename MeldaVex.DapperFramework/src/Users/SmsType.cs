namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// Purpose of an SMS; the value is stored, so keep the numbers.
    /// </summary>
    public enum SmsType
    {
        /// <summary>
        /// Generic verification code.
        /// </summary>
        VerifyCode = 0, //短信验证码
        /// <summary>
        /// Login code.
        /// </summary>
        LoginCode = 1, //用户登录验证码
        /// <summary>
        /// Password recovery code.
        /// </summary>
        FindPassword=2, //找回用户密码验证码
        /// <summary>
        /// Low-battery notice.
        /// </summary>
        DeviceNotice=3, //设备低电量消息通知
        /// <summary>Name the client gives VerifyCode (register).</summary>
        Register = VerifyCode,
        /// <summary>Name the client gives LoginCode.</summary>
        Login = LoginCode,
        /// <summary>Name the client gives FindPassword.</summary>
        FindPwd = FindPassword,
    }
}
