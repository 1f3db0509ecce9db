/*
 * Serializable request naming a group and the sequence number of one message in it.
 * DataAnnotations validation rejects a null, empty or whitespace-only GroupId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.IMEntity
{
    [DataContract]
    public class TalviRix_IM_GroupUndo
    {
        [DataMember]
        [Required(ErrorMessage = ("群组ID不能为空"))]
        /// <summary>
        /// 群ID	例如：&quot;group_id&quot;:&quot;45234534534SFSxDFSDFSFSF&quot;	String	是
        /// </summary>
        public string GroupId { get; set; }

        [DataMember]
        [Required(ErrorMessage = ("消息ID不能为空"))]
        public int MessageSeq { get; set; }

    }
}
