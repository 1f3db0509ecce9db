namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 云通信账号导入数据模型
    /// </summary>
    public class AccountImportDto
    {
        /// <summary>
        /// 标识
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string Nick { get; set; }

        /// <summary>
        /// 头像url
        /// </summary>
        public string FaceUrl { get; set; }

        /// <summary>
        /// 空构造函数
        /// </summary>
        public AccountImportDto()
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="identifier">注册名称</param>
        /// <param name="faceUrl">云通信头像</param>
        public AccountImportDto(string identifier, string faceUrl)
        {
            Identifier = identifier;
            // The nick is a fixed prefix plus the last four characters of the identifier:
            // "user5678" gives "OBVODEX-MC5678". An identifier shorter than four characters
            // throws ArgumentOutOfRangeException, and a null one throws NullReferenceException.
            Nick = "OBVODEX-MC" + identifier.Substring(identifier.Length - 4);
            FaceUrl = faceUrl;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="identifier">注册名称</param>
        /// <param name="faceUrl">云通信头像</param>
        /// <param name="nickName">云通信名称</param>
        public AccountImportDto(string identifier, string faceUrl, string nickName)
        {
            Identifier = identifier;
            Nick = nickName;
            FaceUrl = faceUrl;
        }
    }
}
