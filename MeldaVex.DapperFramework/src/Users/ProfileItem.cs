namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 用户资料数据模型
    /// </summary>
    public class ProfileItem
    {
        /// <summary>
        /// 标签类型
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 标签值
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Tag names for ProfileItem.Tag. Prefix is a format string: string.Format(Prefix, "Weight")
    /// gives "Tag_Profile_Custom_Weight", the same as Weight. The Tag_Profile_IM_ entries have a
    /// different form that Prefix cannot produce. ProfileItem.Value is always a string, whatever
    /// the tag.
    /// </summary>
    public class TagProfileCustom
    {
        /// <summary>
        /// 前缀
        /// </summary>
        public const string Prefix = "Tag_Profile_Custom_{0}";

        /// <summary>
        /// 证件号码
        /// </summary>
        public const string Authen = "Tag_Profile_Custom_Authen";
        /// <summary>
        /// 诊所
        /// </summary>
        public const string Diagnose = "Tag_Profile_Custom_Diagnose";
        /// <summary>
        /// 医院
        /// </summary>
        public const string Hospital = "Tag_Profile_Custom_Hospital";
        /// <summary>
        /// 体重
        /// </summary>
        public const string Weight = "Tag_Profile_Custom_Weight";
        /// <summary>
        /// 昵称
        /// </summary>
        public const string Nick = "Tag_Profile_IM_Nick";
        /// <summary>
        /// 性别
        /// </summary>
        public const string Gender = "Tag_Profile_IM_Gender";
        /// <summary>
        /// 生日
        /// </summary>
        public const string BirthDay = "Tag_Profile_IM_BirthDay";
        /// <summary>
        /// 所在地
        /// </summary>
        public const string Location = "Tag_Profile_IM_Location";
        /// <summary>
        /// 个性签名
        /// </summary>
        public const string SelfSignature = "Tag_Profile_IM_SelfSignature";
        /// <summary>
        /// 好友验证方式
        /// </summary>
        public const string AllowType = "Tag_Profile_IM_AllowType";
        /// <summary>
        /// 语言
        /// </summary>
        public const string Language = "Tag_Profile_IM_Language";
        /// <summary>
        /// 头像
        /// </summary>
        public const string Image = "Tag_Profile_IM_Image";
        /// <summary>
        /// 消息设置
        /// </summary>
        public const string MsgSettings = "Tag_Profile_IM_MsgSettings";
        /// <summary>
        /// 管理员禁止类型
        /// </summary>
        public const string AdminForbidType = "Tag_Profile_IM_AdminForbidType";
        /// <summary>
        /// 账号等级
        /// </summary>
        public const string Level = "Tag_Profile_IM_Level";
        /// <summary>
        /// 账号角色
        /// </summary>
        public const string Role = "Tag_Profile_IM_Role";
    }
}
