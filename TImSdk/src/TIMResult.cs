/*
 * Lists the codes an SDK call returns right away, each with a Chinese Description text; zero means
 * success and every failure code is negative.
 */
using System.ComponentModel;

namespace TImSdk
{
    /// <summary>
    /// 接口返回码（调用是否被受理；结果另由回调给出）
    /// </summary>
    public enum TIMResult
    {
        [Description("成功")]
        TIM_SUCC = 0,
        [Description("SDK未初始化")]
        TIM_ERR_SDKUNINIT = -1,
        [Description("用户未登录")]
        TIM_ERR_NOTLOGIN = -2,
        [Description("错误的JSON格式")]
        TIM_ERR_JSON = -3,
        [Description("参数错误")]
        TIM_ERR_PARAM = -4,
        [Description("无效的会话")]
        TIM_ERR_CONV = -5,
        [Description("无效的群组")]
        TIM_ERR_GROUP = -6
    }
}
