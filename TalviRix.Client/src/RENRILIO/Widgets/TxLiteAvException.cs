using System;
using ManageLiteAV;

namespace RENRILIO.Widgets
{
    /// <summary>
    /// An error the TRTC SDK reported through its onError callback.
    /// </summary>
    public class TxLiteAvException : Exception
    {
        public TxLiteAvException(TXLiteAVError errCode, string errMsg) : base(errMsg)
        {
            ErrorCode = errCode;
        }

        public TXLiteAVError ErrorCode { get; }
    }
}
