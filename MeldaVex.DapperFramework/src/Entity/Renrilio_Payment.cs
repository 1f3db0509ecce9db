using System.Collections.Generic;
using System.Runtime.Serialization;


namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Payment request built before an order is placed; out_trade_no is the merchant order number
    /// and must be unique per order.
    /// </summary>
    [DataContract]
    public class Renrilio_Payment
    {
        /// <summary>
        /// 用户主键
        /// </summary>
        [DataMember] 
        public string UserGuid { get; set; }
        /// <summary>
        /// 限制ID
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }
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
        /// 会议号
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }
        /// <summary>
        /// 转正分
        /// </summary>
        [DataMember]
        public int Money { get; set; }
        /// <summary>
        /// 唯一订单号
        /// </summary>
        [DataMember]
        public string out_trade_no { get; set; }

        /// <summary>
        /// 授权用户列表
        /// </summary>
        [DataMember]
        public List<string> listUser { get; set; }

        /// <summary>
        /// 支付宝单号
        /// </summary>
        [DataMember]
        public string zfb_external_out_trade_no { get; set; }
    }
}
