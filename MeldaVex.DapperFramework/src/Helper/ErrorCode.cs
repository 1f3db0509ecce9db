/*
 * Defines result codes as string constants, each tagged with a DescriptionAttribute that holds its
 * message text. An extension method maps a code back to that text by reflection. Most codes are a
 * letter prefix followed by digits; the exceptions are the bare "0" and "1" and the IM presence
 * words Online, PushOnline and Offline. GetDescription<ErrorCode> scans the public fields, takes
 * the first whose value equals the input and returns its Description, falling back to the input
 * when nothing matches. Values are not unique, so the field that matches first decides the
 * message.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace MeldaVex.DapperFramework.Helper
{
    /// <summary>
    /// Every member is a public const string, so its value is copied into calling code at compile
    /// time. A changed value reaches other assemblies only after they are rebuilt. The Description
    /// attributes are read only by GetDescription below: renaming a field leaves lookups
    /// unaffected, but editing a value changes which field matches. The IM_ codes are numbers
    /// stored as text, so a numeric service error code must be turned into its decimal string
    /// before it is compared or looked up.
    /// </summary>
    public class ErrorCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        [Description("操作成功")]
        public const string SUCCESS = "0";

        /// <summary>
        /// 失败
        /// </summary>
        [Description("操作失败")]
        public const string Failed = "1";

        /// <summary>
        /// The only code with the M prefix; GetDescription returns its Description text for
        /// "M00001".
        /// </summary>
        [Description("房间号不正确或会议密码错误")]
        public const string MeetingFailed = "M00001";
        /// <summary>
        /// 已经折为0
        /// </summary>
        [Description("操作失败")]
        public const string UPDATE_NOT_PWD = "1";

        /// <summary>
        /// 用户不存在
        /// </summary>
        [Description("用户不存在")]
        public const string USER_NOT_EXIST = "U00001";

        /// <summary>
        /// 用户名密码错误
        /// </summary>
        [Description("用户名密码错误")]
        public const string PASSWORD_ERROR = "U00002";

        /// <summary>
        /// 账号异常
        /// </summary>
        [Description("账号异常")]
        public const string ACCOUNT_EXCEPTION = "U00003";


        /// <summary>
        /// 用户已存在
        /// </summary>
        [Description("用户已经存在")]
        public const string USER_EXIST = "U00004";

        /// <summary>
        /// 手机号已存在
        /// </summary>
        [Description("手机号已经存在")]
        public const string PHONE_EXIST = "U00005";


        /// <summary>
        /// 图片上传失败
        /// </summary>
        [Description("图片上传失败")]
        public const string UPLOAD_ERROR = "U00006";

        /// <summary>
        /// 图片格式有误
        /// </summary>
        [Description("图片格式有误")]
        public const string UPLOAD_IMAGE_FORMAT_ERROR = "U00007";

        /// <summary>
        /// 登录方式暂时不支持
        /// </summary>
        [Description("登录方式暂不支持")]
        public const string LOGIN_TYPE_ERROR = "U00008";

        /// <summary>
        /// 手机号码不存在，用户未注册
        /// </summary>
        [Description("手机号码不存在，用户未注册")]
        public const string USER_NOT_PHONE = "U00009";


        /// <summary>
        /// 指定助教失败
        /// </summary>
        [Description("指定助教失败")]
        public const string MeetingToastMasterFailed = "U00010";


        /// <summary>
        /// 预约会议失败
        /// </summary>
        [Description("预约会议失败")]
        public const string CreateMeetingFailed = "U00011";

        /// <summary>
        /// 添加参会人员失败
        /// </summary>
        [Description("添加参会人员失败")]
        public const string MeetingMembersFailed = "U00012";

        /// <summary>
        /// 设置导播失败
        /// </summary>
        [Description("设置导播失败")]
        public const string MeetingSettingDirectorFailed = "U00013";

        /// <summary>
        /// 设置助教失败
        /// </summary>
        [Description("设置助教失败")]
        public const string MeetingSettingToastMasterFailed = "U00014";

        /// <summary>
        /// 把旧助教设置为普通一级嘉宾失败
        /// </summary>
        [Description("把旧助教设置为普通一级嘉宾失败")]
        public const string MeetingBeforeSettingToastMasterFailed = "U00015";

        /// <summary>
        /// 把旧导播设置为普通一级嘉宾失败
        /// </summary>
        [Description("把旧导播设置为普通一级嘉宾失败")]
        public const string MeetingBeforeSettingDirectorFailed = "U00016";


        /// <summary>
        /// 会议中暂无授权人员
        /// </summary>
        [Description("会议中暂无授权人员")]
        public const string MeetingAuthorizationSUCCESS = "U00017";

        /// <summary>
        /// 不存在此管理员
        /// </summary>
        [Description("不存在此管理员")]
        public const string USER_NOT_ManageEXIST = "U000018";

        /// <summary>
        /// 设置助教组合流权限失败
        /// </summary>
        [Description("设置助教组合流权限失败")]
        public const string MeetingSettingAssistantPermissionsStreamFailed = "U00019";

        /// <summary>
        /// 此账号已授权且在有效期内
        /// </summary>
        [Description("此账号已授权且在有效期内")]
        public const string MeetingSettingAccountHaveAuthorized = "U00020";

        /// <summary>
        /// 授权失败
        /// </summary>
        [Description("授权失败")]
        public const string MeetingSettingAccountAuthorizedFailed = "U00021";
        /// <summary>
        /// 删除授权记录时间失败
        /// </summary>
        [Description("删除授权记录时间失败")]
        public const string MeetingDeleteAccountAuthorizedFailed = "U00022";

        /// <summary>
        /// 撤回管理员账号授权失败
        /// </summary>
        [Description("撤销管理员授权账号失败")]
        public const string MeetingAdminAccountAuthorizedFailed = "U00023";
        /// <summary>
        /// 此会议所属管理员账号已到期，请联系管理员续费
        /// </summary>
        [Description("此会议所属管理员账号已到期，请联系管理员续费!电话：12300000000")]
        public const string MeetingAdminAccountAuthorizedOver = "U00024";

        /// <summary>
        /// 此会议所属人数已达到上限，如需扩大上限请联系管理员购买
        /// </summary>
        [Description("此会议所属人数已达到上限，如需扩大上限请联系管理员购买!电话：12300000000")]
        public const string MeetingUserAccountMax = "U00025";

        /// <summary>
        /// 创建会议时间重复
        /// </summary>
        [Description("同一时间只能开一场会议")]
        public const string MeetingUserAccountTime = "U00026";

        /// <summary>
        /// 添加连麦人员失败
        /// </summary>
        [Description("连麦人员入库失败")]
        public const string MeetingEvenMichaelInsert = "U00027";



        /// <summary>
        /// 验证码不正确
        /// </summary>
        [Description("验证码不正确")]
        public const string SMS_CODE_ERROR = "S00001";

        /// <summary>
        /// 验证码超时
        /// </summary>
        [Description("验证码过期")]
        public const string SMS_CODE_EXPIRED = "S00002";

        /// <summary>
        /// 服务器异常
        /// </summary>
        [Description("接口开小差了")]
        public const string SERVER_ERROR = "S00003";

        /// <summary>
        /// UserSign不存在
        /// </summary>
        [Description("UserSign不存在")]
        public const string USERSIGN_NOT_EXIST = "S00004";


        /// <summary>
        /// 视频会议已经存在
        /// </summary>
        [Description("会议已经存在")]
        public const string VIDEO_MEETING_EXIST = "V00001";

        /// <summary>
        /// 视频会议为空不存在
        /// </summary>
        [Description("会议为空不存在")]
        public const string VIDEO_MEETING_NULL = "V00002";

        /// <summary>
        /// 视频会议成员为空
        /// </summary>
        [Description("会议成员为空")]
        public const string VIDEO_MEETING_MEMBER_NULL = "V00003";

        /// <summary>
        /// 视频会议成员不存在
        /// </summary>
        [Description("会议成员不存在")]
        public const string VIDEO_MEETING_MEMBER_NOT_EXIST = "V00004";

        /// <summary>
        /// 会议成员已经结束会诊
        /// </summary>
        [Description("会议成员已经结束会诊")]
        public const string VIDEO_MEETING_MEMBER_End = "V00006";

        /// <summary>
        /// 删除会议失败
        /// </summary>
        [Description("删除会议失败")]
        public const string VIDEO_MEETING_MEMBER_DELETE = "V00007";

        /// <summary>
        /// 结束会议失败
        /// </summary>
        [Description("结束会议失败")]
        public const string VIDEO_MEETING_END = "V00008";

        /// <summary>
        /// 删除参会人员失败
        /// </summary>
        [Description("删除参会人员失败")]
        public const string VIDEO_MEETING_MEMBERSINFO_DELETE = "V00009";

        /// <summary>
        /// 参会人员已存在会议中
        /// </summary>
        [Description("参会人员已存在会议中")]
        public const string VIDEO_MEETING_MEMBERSINFO_Existence = "V00010";

        /// <summary>
        /// 添加参会人员失败
        /// </summary>
        [Description("添加参会人员失败")]
        public const string VIDEO_MEETING_MEMBERSINFO_Add_Default = "V00011";

        /// <summary>
        /// 已存在相同版本
        /// </summary>
        [Description("已存在相同版本")]
        public const string VERSION_EXIST = "V000012";

        /// <summary>
        /// 查询授权人员列表失败
        /// </summary>
        [Description("查询授权人员列表失败")]
        public const string SELECTAUTHORIZATION_Failed = "V000013";

        /// <summary>
        /// 关联会议ID失败
        /// </summary>
        [Description("关联会议ID失败")]
        public const string Relevance_MEETING_END = "V00014";

        /// <summary>
        /// 未查询到会议详情，请查看会议是否存在
        /// </summary>
        [Description("未查询到会议详情，请查看会议是否存在")]
        public const string Relevance_MEETING_Details = "V00015";


        /// <summary>
        /// 参数有误
        /// </summary>
        [Description("参数有误")]
        public const string PARAMS_ERROR = "P00001";
        /// <summary>
        /// 未知错误
        /// </summary>
        [Description("未知错误")]
        public const string UnKnown = "P00002";

        /// <summary>
        /// 加入房间失败
        /// </summary>
        [Description("加入房间失败")]
        public const string JOIN_ROOM_FAIL = "J00001";

        /// <summary>
        /// 创建房间失败
        /// </summary>
        [Description("创建房间失败")]
        public const string CREATE_ROOM_FAIL = "J00002";

        /// <summary>
        /// 房间已存在,创建房间失败
        /// </summary>
        [Description("创建房间失败,房间号已存在")]
        public const string ROOM_EXIST = "J00003";


        //IM用户注册失败
        [Description("用户注册IM失败")]
        public const string IMUSER_EXIST = "IM00001";

        //IM用户注册成功
        [Description("用户注册IM成功")]
        public const string IM_SUCCESS = "0";

        //IM用户群组失败
        [Description("群组创建失败")]
        public const string IM_GroupFailed = "IM00002";

        //IM的会议群解散 失败
        [Description("IM群组解散失败")]
        public const string IM_GroupMeetingFailed = "IM00003";
        /// <summary>
        /// 操作成功
        /// </summary>
        [Description("操作成功")]
        public const string LoginUserStatus = "IM00004";
        /// <summary>
        /// 在线 前台运行
        /// </summary>
        [Description("前台运行状态")]
        public const string IM_Online = "Online";

        /// <summary>
        /// 后台运行状态
        /// </summary>
        [Description("后台运行状态")]
        public const string IM_PushOnline = "PushOnline";

        /// <summary>
        /// 未登录状态
        /// </summary>
        [Description("未登录状态")]
        public const string IM_Offline = "Offline";

        /// <summary>
        /// 请求的用户帐号不存在 //https://cloud.tencent.com/document/product/269/1520
        /// </summary>
        [Description("请求的用户帐号不存在")]
        public const string IM_70107 = "70107";


        /// <summary>
        /// 服务端内部超时，请稍后重试 //https://cloud.tencent.com/document/product/269/1520
        /// </summary>
        [Description("服务端内部超时，请稍后重试")]
        public const string IM_70169 = "70169";

        /// <summary>
        /// JSON 格式解析失败，请检查请求包是否符合 JSON 规范。或者 To_Account 是空数组 //https://cloud.tencent.com/document/product/269/1519
        /// </summary>
        [Description("JSON 格式解析失败，请检查请求包是否符合 JSON 规范。或者 To_Account 是空数组")]
        public const string IM_90001 = "90001";

        /// <summary>
        /// JSON 格式请求包中 To_Account 不符合消息格式描述，请检查 To_Account 类型是否为 String //https://cloud.tencent.com/document/product/269/1519
        /// </summary>
        [Description("JSON 格式请求包中 To_Account 不符合消息格式描述，请检查 To_Account 类型是否为 String")]
        public const string IM_90003 = "90003";


        /// <summary>
        /// 请求需要 App 管理员权限 //https://cloud.tencent.com/document/product/269/1519
        /// </summary>
        [Description("请求需要 App 管理员权限")]
        public const string IM_90009 = "90009";

        /// <summary>
        /// 批量发消息目标帐号超过500，请减少 To_Account 中目标帐号数量 //https://cloud.tencent.com/document/product/269/1519
        /// </summary>
        [Description("批量发消息目标帐号超过500，请减少 To_Account 中目标帐号数量")]
        public const string IM_90011 = "90011";
        /// <summary>
        /// 后端服务超时，请重试 //https://cloud.tencent.com/document/product/269/1519
        /// </summary>
        [Description("后端服务超时，请重试")]
        public const string IM_90992 = "90992";
        /// <summary>
        /// 服务内部错误，请重试 //https://cloud.tencent.com/document/product/269/1519
        /// </summary>
        [Description("服务内部错误，请重试")]
        public const string IM_90994 = "90994";

    }

    /// <summary>
    /// Holds the string extension that maps a result code to the Description text of the constant
    /// carrying it.
    /// </summary>
    public static class ErrorCodeExtension
    {
        /// <summary>
        /// Finds enumValue among the public field values of T and returns that field's Description.
        /// With T = ErrorCode, "U00004" matches USER_EXIST and yields its text, while "X9" matches
        /// nothing and comes back as "X9". "0" matches both SUCCESS and IM_SUCCESS, whose texts
        /// differ, so the result depends on which of the two GetFields lists first. The input is a
        /// plain string, not an enum value.
        /// </summary>
        public static String GetDescription<T>(this String enumValue)
        {
            // For ErrorCode every public field is static, so no instance of T is needed to read
            // the values.
            Type _enumType = typeof(T);
            // GetFields() with no flags returns public fields, both static and instance; for
            // ErrorCode that means every const. For a static field GetValue ignores its argument,
            // so passing the Type object is enough. String == is ordinal and case-sensitive, so
            // "u00004", or a code with one digit too many or too few, will not match.
            // FirstOrDefault stops at the first match in GetFields order, which the runtime does
            // not promise to be declaration order.
            FieldInfo _enumInfo = _enumType.GetFields().FirstOrDefault(f => f.GetValue(_enumType).ToString() == enumValue);
            // No field holds this value, so an unknown code passes through unchanged instead of
            // becoming null.
            if (_enumInfo == null)
                return enumValue;
            // Reads the DescriptionAttribute instances on the matched field; each ErrorCode
            // constant declares exactly one.
            object[] _attribs = _enumInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // A matching field that has no Description also returns the input unchanged, the same
            // fallback used for an unknown code.
            if (_attribs.Length == 0)
                return enumValue;
            // DescriptionAttribute allows only one instance per member, so the first element is
            // the only one.
            DescriptionAttribute _description = (DescriptionAttribute)_attribs[0];

            // Returns the attribute text exactly as declared; no formatting or localization is
            // applied here.
            return _description.Description;
        }
    }
}
