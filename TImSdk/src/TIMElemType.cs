namespace TImSdk
{
    /// <summary>
    /// 消息元素类型
    /// </summary>
    public enum TIMElemType
    {

        /// 文本消息元素
        kTIMElem_Text = 0,

        /// 图片消息元素
        kTIMElem_Image = 1,

        /// 语音消息元素
        kTIMElem_Sound = 2,

        /// 自定义消息元素
        kTIMElem_Custom = 3,

        /// 文件消息元素
        kTIMElem_File = 4,

        /// 群 Tips 消息元素
        kTIMElem_GroupTips = 5,

        /// 表情消息元素
        kTIMElem_Face = 6,

        /// 位置消息元素
        kTIMElem_Location = 7,

        /// 群组系统消息元素
        kTIMElem_GroupReport = 8,

        /// 视频消息元素
        kTIMElem_Video = 9,

        /// 关系链变更事件元素
        kTIMElem_FriendChange = 10,

        /// 个人资料变更事件元素
        kTIMElem_ProfileChange = 11,

        /// Names the client's chat and notices use for the same kinds
        TIM_ELEM_TYPE_TEXT = kTIMElem_Text,
        Text = kTIMElem_Text,
        TIM_ELEM_TYPE_IMAGE = kTIMElem_Image,
        Image = kTIMElem_Image,
        GroupSystem = kTIMElem_GroupReport
    };
}
