using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.IMEntity
{
    /// <summary>
    /// A request to mute one member of an IM group for a number of seconds.
    /// </summary>
    [DataContract]
    public class TalviRix_IM_GroupBanned
    {

        /// <summary>
        /// These attributes apply to the property, even though they appear above its summary
        /// comment.
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = ("群组ID不能为空"))]
        /// <summary>
        /// 群ID	例如：&quot;group_id&quot;:&quot;45234534534SFSxDFSDFSFSF&quot;	String	是
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// 用户账户	例如：&quot;account&quot;:&quot;MeldaVex_Python_SDK_Demo_1 	String	是
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = ("用户账户不能为空"))]
        public string Account { get; set; }

        /// <summary>
        /// 禁言时间	例如：&quot;shutup_time&quot;:1800	Int	是
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = ("禁言时间不能为空"))]
        public int ShutUpTime { get; set; }
    }
}
