using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Parameters handed to the WeChat JSAPI payment call in the browser; property names stay
    /// lower-camel because they are serialized by name.
    /// </summary>
    [DataContract]
    public class WxJsApiPay
    {
        /// <summary>
        /// 公众帐号id
        /// </summary>
        [DataMember]
        public string appId { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        [DataMember]
        public string timeStamp { get; set; }

        /// <summary>
        /// 随机串
        /// </summary>
        [DataMember]
        public string nonceStr { get; set; }
        /// <summary>
        /// 数据包
        /// </summary>
        [DataMember]
        public string package { get; set; }
        /// <summary>
        /// 签名方式
        /// </summary>
        [DataMember]
        public string signType { get; set; }
        /// <summary>
        /// 签名
        /// </summary>
        [DataMember]
        public string paySign { get; set; }


        /// <summary>
        /// 唯一订单号码
        /// </summary>
        [DataMember]
        public string out_trade_no { get; set; }
    }
}
