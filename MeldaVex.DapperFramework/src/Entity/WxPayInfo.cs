using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// WeChat Pay state for one order; total_fee and cash_fee are in fen, so 1 yuan is 100.
    /// </summary>
    [DataContract]
    public    class WxPayInfo
    {
        /// <summary>
        /// 获取或设置 微信二维码地址
        /// </summary>
        [DataMember]
        public string wx_qrcode { get; set; }


        /// <summary>
        /// 获取或设置 微信返回状态
        /// </summary>
        [DataMember]
        public string wx_qrcode_status { get; set; }

        /// <summary>
        /// 获取或设置 商户订单号
        /// </summary>
        [DataMember]
        public string out_trade_no { get; set; }

        /// <summary>
        /// 获取或设置 微信支付订单号
        /// </summary>
        [DataMember]
        public string transaction_id { get; set; }


        /// <summary>
        /// 获取或设置 支付完成时间
        /// </summary>
        [DataMember]
        public string time_end { get; set; }

        /// <summary>
        /// 获取或设置 返回状态码
        /// </summary>
        [DataMember]
        public string return_code { get; set; }

        /// <summary>
        /// 获取或设置 返回信息
        /// </summary>
        [DataMember]
        public string return_msg { get; set; }

        /// <summary>
        /// 获取或设置 业务结果
        /// </summary>
        [DataMember]
        public string result_code { get; set; }

        /// <summary>
        /// 获取或设置 错误代码
        /// </summary>
        [DataMember]
        public string err_code { get; set; }

        /// <summary>
        /// 获取或设置 错误代码描述
        /// </summary>
        [DataMember]
        public string err_code_des { get; set; }

        /// <summary>
        /// 获取或设置 交易状态
        /// </summary>
        [DataMember]
        public string trade_state { get; set; }

        /// <summary>
        /// 获取或设置 总金额
        /// </summary>
        [DataMember]
        public int total_fee { get; set; }

        /// <summary>
        /// 获取或设置 货币种类
        /// </summary>
        [DataMember]
        public string fee_type { get; set; }

        /// <summary>
        /// 获取或设置 现金支付金额
        /// </summary>
        [DataMember]
        public int cash_fee { get; set; }
        /// <summary>
        /// 获取或设置 现金支付货币类型
        /// </summary>
        [DataMember]
        public string cash_fee_type { get; set; }
    }
}
