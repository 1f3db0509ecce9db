/*
 * Enums for payment and members: CustomPay lists trade states 0 to 6, CustomPayStatus is success
 * or failure, and RenrilioUserAttachment names three member kinds. Description attributes hold
 * display text.
 */
using System.ComponentModel;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// 计费状态
    /// </summary>
    public enum CustomPay
    {
        /// <summary>
        /// SUCCESS is 0, so an unset CustomPay field reads as success.
        /// </summary>
        [Description("支付成功")]
        SUCCESS=0,
        [Description("转入退款")]
        REFUND=1,
        [Description("未支付")]
        NOTPAY = 2,
        [Description("已关闭")]
        CLOSED=3,
        [Description("已撤销（付款码支付）")]
        REVOKED=4,
        [Description("用户支付中（付款码支付）")]
        USERPAYING=5,
        [Description("支付失败")]
        PAYERROR=6,
    }


    /// <summary>
    /// 计费状态
    /// </summary>
    public enum CustomPayStatus
    {
        /// <summary>
        /// SUCCESS is also 0 here, the default value.
        /// </summary>
        [Description("成功")]
        SUCCESS = 0,
        [Description("失败")]
        FAIL = 1

    }

    /// <summary>
    /// 用户错误状态枚举
    /// </summary>
    public enum RenrilioUserAttachment
    {
       

        /// <summary>
        /// 秘书
        /// </summary>
        Secretary = 0,

        /// <summary>
        /// 一级嘉宾
        /// </summary>
        Guests = 1,

        /// <summary>
        /// 二级嘉宾
        /// </summary>
        Guests2 =2

    }
}
