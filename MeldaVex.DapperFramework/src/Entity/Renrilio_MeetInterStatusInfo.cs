using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Interaction row passed through WCF serialization; only members marked DataMember cross the
    /// wire, so a new property needs the attribute too.
    /// </summary>
    [DataContract]
    public class Renrilio_MeetInterStatusInfo
    {
        /// <summary>
        /// 获取或设置 互动表主键
        /// </summary>
        [DataMember]
        public string InterId { get; set; }

        /// <summary>
        /// 获取或设置 互动类型
        /// </summary>
        [DataMember]
        public int InterType { get; set; }
        /// <summary>
        /// Display text for InterType, carried next to the number so clients need no lookup.
        /// </summary>
        [DataMember]
        public string InterTypeName { get; set; }
        /// <summary>
        /// 获取或设置 互动标题
        /// </summary>
        [DataMember]
        public string InterName { get; set; }

        /// <summary>
        /// 获取或设置 互动手机号
        /// </summary>
        [DataMember]
        public string InterPhone { get; set; }

        /// <summary>
        /// 获取或设置 单位
        /// </summary>
        [DataMember]
        public string InterWork { get; set; }

        /// <summary>
        /// 获取或设置 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 获取或设置 会议号
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// 获取或设置 状态ID
        /// </summary>
        [DataMember]
        public int StatusId { get; set; }

        /// <summary>
        /// 获取或设置 状态名称
        /// </summary>
        [DataMember]
        public string InterStatus { get; set; }

        /// <summary>
        /// 获取或设置 问题内容
        /// </summary>
        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// Name of the clerk who audited the interaction.
        /// </summary>
        [DataMember]
        public string AuditClerkName { get; set; }


        /// <summary>
        /// Name of the guest the interaction is addressed to.
        /// </summary>
        [DataMember]
        public string GuestInteractionName { get; set; }

        /// <summary>
        /// 发起互动时间
        /// </summary>
        [DataMember]
        public DateTime ApplicationTime { get; set; }
    }
}
