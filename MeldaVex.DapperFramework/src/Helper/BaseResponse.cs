namespace MeldaVex.DapperFramework.Helper
{
    /// <summary>
    /// 通用回传接口数据
    /// </summary>
    public class BaseResponse
    {
        /// <summary>
        /// 状态码(返回值)
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public object Data { get; set; }


        /// <summary>
        /// 构造函数(可利用此构造函数)
        /// </summary>
        /// <param name="result">正确true,错误false</param>
        public BaseResponse(bool result)
        {
            // true gives code "0" and false gives code "1". Either way the message is the
            // ErrorCode description looked up for that code, and Data stays null.
            if (result)
            {
                StatusCode = "0";
                StatusMessage = ErrorCodeExtension.GetDescription<ErrorCode>(StatusCode);
            }
            else
            {
                StatusCode = "1";
                StatusMessage = ErrorCodeExtension.GetDescription<ErrorCode>(StatusCode);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseResponse()
        {
            // With no arguments the response starts in the "0" state, the same as
            // BaseResponse(true).
            StatusCode = "0";
            StatusMessage = ErrorCodeExtension.GetDescription<ErrorCode>(StatusCode);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="statusCode">状态码</param>
        /// <param name="statusMessage">自定义消息</param>
        public BaseResponse(string statusCode, string statusMessage)
        {
            // A string passed as the second argument binds to this overload, not the (string,
            // object) one. A string meant as data therefore ends up as the message.
            StatusCode = statusCode;
            StatusMessage = statusMessage;
            Data = null;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="statusCode">状态码</param>
        /// <param name="data">数据对象</param>
        public BaseResponse(string statusCode, object data)
        {
            StatusCode = statusCode;
            StatusMessage = ErrorCodeExtension.GetDescription<ErrorCode>(StatusCode);
            Data = data;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="statusCode">状态码</param>
        /// <param name="statusMessage">自定义消息</param>
        /// <param name="data">数据对象</param>
        public BaseResponse(string statusCode, string statusMessage, object data)
        {
            // Every value is taken as given, with no lookup against ErrorCode.
            StatusCode = statusCode;
            StatusMessage = statusMessage;
            Data = data;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="statusCode">状态码</param>
        public BaseResponse(string statusCode)
        {
            // The single argument is treated as a status code, not as message text. The message is
            // looked up from ErrorCode for it, and Data stays null.
            StatusCode = statusCode;
            StatusMessage = ErrorCodeExtension.GetDescription<ErrorCode>(statusCode);
        }
    }


    /// <summary>
    /// 模型基类
    /// </summary>  
    public class BaseResponse<T> : BaseResponse where T : class
    {
        /// <summary>
        /// 状态
        /// </summary>
        /// <param name="statusCode"></param>
        public BaseResponse(string statusCode) : base(statusCode)
        { }

        /// <summary>
        /// 返回数据集
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="data"></param>
        public BaseResponse(string statusCode, T data) : base(statusCode, data)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="statusMessage"></param>
        /// <param name="data"></param>
        public BaseResponse(string statusCode, string statusMessage, T data) : base(statusCode, statusMessage, data)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
            Data = data;
        }
    }
}
