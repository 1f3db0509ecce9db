using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Incoming-funds record with the same order and channel fields as Renrilio_PlaytourRecord, so both
    /// can be matched on Out_Trade_No.
    /// </summary>
    [DataContract]
    public class Renrilio_ProceedsRecord
    {
        /// <summary>
        /// 用户主键
        /// </summary>
        [DataMember]
        public string UserGuId { get; set; }
        /// <summary>
        /// 会议号
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }
        /// <summary>
        /// 转入金额
        /// </summary>
        [DataMember]
        public int ProceedsMoney { get; set; }
        /// <summary>
        /// 转入时间
        /// </summary>
        [DataMember]
        public DateTime ProceedsTime { get; set; }
        /// <summary>
        /// 会议室号
        /// </summary>
        [DataMember]
        public int MeetRoomNo { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        [DataMember]
        public string Out_Trade_No { get; set; }
        /// <summary>
        /// 微信单号
        /// </summary>
        [DataMember]
        public string Transaction_Id { get; set; }

        /// <summary>
        /// 支付宝单号
        /// </summary>
        [DataMember]
        public string zfb_external_out_trade_no { get; set; }

        /// <summary>
        /// 支付宝交易号
        /// </summary>
        [DataMember]
        public string zfb_trade_no { get; set; }

        /// <summary>
        /// 支付宝订单号
        /// </summary>
        [DataMember]
        public string zfb_out_trade_no { get; set; }

        /// <summary>
        /// 支付宝账号
        /// </summary>
        [DataMember]
        public string zfb_buyer_logon_id { get; set; }
    }
}
