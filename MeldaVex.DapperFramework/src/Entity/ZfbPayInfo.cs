using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Alipay state for one order, with string flags and codes kept as text.
    /// </summary>
    [DataContract]
    public    class ZfbPayInfo
    {
        /// <summary>
        /// 获取或设置 支付宝二维码地址
        /// </summary>
        [DataMember]
        public string zfb_qrcode { get; set; }

        /// <summary>
        /// 获取或设置 请求返回成功:1 ，失败:0
        /// </summary>
        [DataMember]
        public string zfb_flag { get; set; }

        /// <summary>
        /// 获取或设置 交易码7位数字（小于0000001 或者大于 9999999 为失败）
        /// </summary>
        [DataMember]
        public string zfb_code { get; set; }

        /// <summary>
        /// 获取或设置 0000001
        /// </summary>
        [DataMember]
        public string zfb_status { get; set; }

        /// <summary>
        /// 获取或设置 撤销回显
        /// </summary>
        [DataMember]
        public string zfb_cancel { get; set; }

        /// <summary>
        /// 获取或设置 转入时的信息
        /// </summary>
        [DataMember]
        public string zfb_body { get; set; }

        /// <summary>
        /// 获取或设置 支付宝单号
        /// </summary>
        [DataMember]
        public string zfb_external_out_trade_no { get; set; }

        /// <summary>
        /// 获取或设置 支付宝交易号
        /// </summary>
        [DataMember]
        public string zfb_trade_no { get; set; }

        /// <summary>
        /// 获取或设置 支付宝订单号
        /// </summary>
        [DataMember]
        public string zfb_out_trade_no { get; set; }

        /// <summary>
        /// 获取或设置 支付宝账号
        /// </summary>
        [DataMember]
        public string zfb_buyer_logon_id { get; set; }

    }
}
