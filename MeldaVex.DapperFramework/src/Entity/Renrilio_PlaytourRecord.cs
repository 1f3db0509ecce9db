using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Record of a completed payment, keyed by Out_Trade_No; Transaction_Id is filled for WeChat
    /// Pay, the zfb_ fields for Alipay.
    /// </summary>
    [DataContract]
    public class Renrilio_PlaytourRecord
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
        /// 支付金额
        /// </summary>
        [DataMember]
        public int PlaytourMoney { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        [DataMember]
        public DateTime PlaytourTime { get; set; }
        /// <summary>
        /// 限制ID
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }
        /// <summary>
        /// 产品数量
        /// </summary>
        [DataMember]
        public int ProductNumber { get; set; }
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
