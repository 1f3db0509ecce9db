/*
 * Pairs an SDK return code with its message text; both remain settable after construction.
 */
namespace TImSdk
{
    /// <summary>
    /// 调用结果：SDK 返回码及其说明
    /// </summary>
    public class DoTIMResult
    {
        public DoTIMResult(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; set; }

        public string Message { get; set; }
    }
}
