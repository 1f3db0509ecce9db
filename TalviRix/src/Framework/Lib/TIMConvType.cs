using System.ComponentModel;

namespace TImSdk
{   
    /// <summary>
    /// 会话操作
    /// </summary>
    public enum TIMConvEvent
    {
        /// <summary>
        /// 会话新增,例如收到一条新消息,产生一个新的会话是事件触发
        /// </summary>
        [Description("会话新增,例如收到一条新消息,产生一个新的会话是事件触发")]
        kTIMConvEvent_Add = 0,
        /// <summary>
        /// 会话删除,例如自己删除某会话时会触发
        /// </summary>
        [Description("会话删除,例如自己删除某会话时会触发")]
        kTIMConvEvent_Del = 1,
        /// <summary>
        /// 会话更新,会话内消息的未读计数变化和收到新消息时触发
        /// </summary>
        [Description("会话更新,会话内消息的未读计数变化和收到新消息时触发")]
        kTIMConvEvent_Update = 2
    };


    /// <summary>
    /// 会话类型
    /// </summary>
    public enum TIMConvType
    {
        /// <summary>
        /// 无效会话
        /// </summary>
        [Description("无效会话")]
        kTIMConv_Invalid = 0,
        /// <summary>
        ///  个人会话
        /// </summary>
        [Description ("个人会话")]
        kTIMConv_C2C =1 ,
        /// <summary>
        /// 群组会话
        /// </summary>
        [Description("群组会话")]
        kTIMConv_Group = 2,
        /// <summary>
        /// 群组会话 (the name the client's chat uses)
        /// </summary>
        TIM_CONV_TYPE_GROUP = kTIMConv_Group,
        /// <summary>
        /// 系统会话
        /// </summary>
        [Description("系统会话")]
        kTIMConv_System = 3
    };
}
