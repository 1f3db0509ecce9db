namespace MeldaVex.DapperFramework.Helper
{
    /// <summary>
    /// 回传数据处理
    /// </summary>
    public class BaseDataResponse
    {
        /// <summary>
        /// 空的构造函数
        /// </summary>
        public BaseDataResponse()
        { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public BaseDataResponse(string message)
        {
            // Building with a message always gives the error code "E00001". The parameterless
            // constructor leaves both fields null.
            StatusMessage = message;
            StatusCode = "E00001";
        }

        /// <summary>
        /// 成功常量信息
        /// </summary>
        const string Success = "000000";

        /// <summary>
        /// 状态码
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string StatusMessage { get; set; }
    }
}
