/*
 * Carries a group id and the text of a notice. Both are Required, so DataAnnotations validation
 * rejects null, empty or whitespace-only values for either one.
 */
using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.IMEntity
{
    public class TalviRix_IM_GroupSystemMessage
    {
        /// <summary>
        ///  与账号类型接口中的 GroupId 一致，字符串类型最大长度48。
        /// </summary>
        [Required(ErrorMessage = "群组ID不能为空")]
        public string GroupId { get; set; }
        /// <summary>
        ///  通知内容。
        /// </summary>
         [Required(ErrorMessage = "通知内容不能为空")]
        public string Content { get; set; }
    }
}
