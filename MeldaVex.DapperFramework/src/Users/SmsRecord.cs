/*
 * Records one SMS send as a DataContract object. The parameterised constructor fills the phone,
 * type, code and text, stamps the send time and an optional expiry, and marks the record
 * available. UpdateResult then copies the provider's reply from a VerifyCodeResponseDto into the
 * result fields. Until UpdateResult runs, SendResult is false and MsgId, ErrorMsg and CallBackTime
 * are null.
 */
using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 短信发送记录
    /// </summary>
    [DataContract]
    public class SmsRecord
    {
        /// <summary>
        /// 短信发送记录Id
        /// </summary>
        [DataMember]
        public int SmsRecordId
        {
            get;
            set;
        }

        /// <summary>
        /// 发送短信手机号
        /// </summary>
        [DataMember]
        public string UserPhone
        {
            get;
            set;
        }

        /// <summary>
        /// 短信类型
        /// </summary>
        [DataMember]
        public SmsType SmsType
        {
            get;
            set;
        }

        /// <summary>
        /// 附加参数
        /// </summary>
        [DataMember]
        public string SmsParams
        {
            get;
            set;
        }

        /// <summary>
        /// 发送短信内容
        /// </summary>
        [DataMember]
        public string SmsContent
        {
            get;
            set;
        }

        /// <summary>
        /// 发送时间
        /// </summary>
        [DataMember]
        public DateTime? SendTime
        {
            get;
            set;
        }

        /// <summary>
        /// 过期时间
        /// </summary>
        [DataMember]
        public DateTime? ValidTime
        {
            // Stays null when the record was built with a validTime of zero or less, or built with
            // the empty constructor.
            get;
            set;
        }

        /// <summary>
        /// 回执请求
        /// </summary>
        [DataMember]
        public bool SendResult
        {
            get;
            set;
        }

        /// <summary>
        /// 信息标识
        /// </summary>
        [DataMember]
        public string MsgId
        {
            get;
            set;
        }

        /// <summary>
        /// 错误描述
        /// </summary>
        [DataMember]
        public string ErrorMsg
        {
            get;
            set;
        }

        /// <summary>
        /// 回执时间
        /// </summary>
        [DataMember]
        public string CallBackTime
        {
            // Kept as the reply's raw text; it is not parsed into a DateTime.
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark
        {
            get;
            set;
        }

        /// <summary>
        /// 当前状态
        /// </summary>
        [DataMember]
        public bool IsAvail
        {
            get;
            set;
        }

        /// <summary>
        /// 空构造函数
        /// </summary>
        public SmsRecord()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="userPhone">手机号</param>
        /// <param name="smsType">验证码类型(4 验证码)</param>
        /// <param name="smsCode">验证码</param>
        /// <param name="msg">短信内容</param>
        /// <param name="validTime">过期时间（0则不过期）</param>
        /// 
        public SmsRecord(string userPhone, SmsType smsType, string smsCode, string msg, int validTime)
        {
            UserPhone = userPhone;
            SmsType = smsType;
            // SmsParams holds the verification code itself.
            SmsParams = smsCode;
            SmsContent = msg;
            // Uses local time, so any expiry check must compare against local time too.
            SendTime = DateTime.Now;
            // validTime is in minutes. A send at 10:00 with validTime 5 expires at 10:05, while 0
            // or a negative value leaves ValidTime null.
            if (validTime > 0)
            {
                // SendTime was set just above, so reading .Value cannot fail here.
                ValidTime = SendTime.Value.AddMinutes(validTime);
            }
            IsAvail = true;
        }


        /// <summary>
        /// 更新短信发送结果
        /// </summary>
        /// <param name="result"></param>
        public void UpdateResult(VerifyCodeResponseDto result)
        {
            // Only the exact string "0" counts as success, so null, "00" or any other code gives
            // false. A null result throws NullReferenceException before any field changes.
            SendResult = result.code == "0";
            MsgId = result.msgId;
            ErrorMsg = result.errorMsg;
            CallBackTime = result.time;
        }
    }
}
