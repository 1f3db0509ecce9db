using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.IMEntity
{
    /// <summary>
    /// Sets a member's name card within a group. The class has no DataContract, so the DataMember
    /// attributes on its properties are inert under DataContractSerializer.
    /// </summary>
    public class TalviRix_IM_SetGroupNameCard
    {
        /// <summary>
        /// The group ID is required.
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = ("群组ID不能为空"))]
        /// <summary>
        /// 群ID	例如：&quot;group_id&quot;:&quot;45234534534SFSxDFSDFSFSF&quot;	String	是
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// Member_Account is required, and its underscore name is the property name as written.
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = ("要操作的群成员不能为空"))]
        /// <summary>
        /// 要操作的群成员MeldaVex_Python_SDK_Demo_1	例如：&quot;MemfAccount&quot;:&quot;MeldaVex_Python_SDK_Demo_1&quot;	String	是
        /// </summary>
        public string Member_Account { get; set; }

        /// <summary>
        /// 群名称(不超过 60 字节)	例如：&quot;GroupName&quot;:&quot;APP用户讨论群一&quot;	String
        /// </summary>
        [DataMember]
        public string NameCard { get; set; }
    }

    /// <summary>
    /// Holds only a nickname, and its DataMember attribute has no enclosing DataContract on this
    /// class.
    /// </summary>
    public class NameCardData
    {
        /// <summary>
        /// App 用户的昵称
        /// </summary>
        [DataMember]
        public string NickName { get; set; }
    }
}
