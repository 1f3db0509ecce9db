namespace MeldaVex.DapperFramework.Helper
{
    /// <summary>
    /// 带数据返回值
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ResponseResult<T> : BaseDataResponse
    {
        /// <summary>
        /// The parameterless constructor lets serializers and object initializers build a result
        /// with default base state.
        /// </summary>
        public ResponseResult()
        {
        }
        /// <summary>
        /// The message is forwarded unchanged to the BaseDataResponse constructor.
        /// </summary>
        public ResponseResult(string message)
            : base(message)
        {
        }

        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }
    }

    /// <summary>
    /// 带数据返回
    /// </summary>
    public class ResponseResult : ResponseResult<object>
    {
        /// <summary>
        /// A non-generic shortcut whose Data is typed as object, for responses that carry an
        /// untyped payload.
        /// </summary>
        public ResponseResult()
        {
        }
        /// <summary>
        /// Same forwarding of the message as the generic form.
        /// </summary>
        public ResponseResult(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// 带列表数据返回
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ResponseListResult<T> : ResponseResult<T[]>
    {
        /// <summary>
        /// Data is a T[] array, so list responses are arrays rather than List instances, and Data
        /// stays null until it is assigned.
        /// </summary>
        public ResponseListResult()
        {
        }
        /// <summary>
        /// The message is forwarded to the base constructor.
        /// </summary>
        public ResponseListResult(string message)
            : base(message)
        {
        }
    }


    /// <summary>
    /// Maps the JSON reply from Tencent Cloud IM. ErrorCode is an int here, while the ErrorCode
    /// class uses strings, so compare them through ToString().
    /// </summary>
    public class TimResponse
    {
        /// <summary>
        /// 若批量发消息成功，返回"OK"，若批量发消息中对部分用户发送失败，返回"FAIL"，若 To_Account 没有有效的账号，返回"FAIL"
        /// </summary>
        public string ActionStatus { get; set; }

        /// <summary>
        /// 错误码，只有 ActionStatus 为"FAIL"时才返回。
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 错误信息，只有 ActionStatus 为"FAIL"时才返回。
        /// </summary>
        public string StatusMessage { get; set; }


        /// <summary>
        /// 返回接口调用错误时有意义。
        /// </summary>
        public string ErrorDisplay { get; set; }

        /// <summary>
        /// Create 接口中新创建的群组 ID。
        /// </summary>
        public string GroupId { get; set; }
    }

}
