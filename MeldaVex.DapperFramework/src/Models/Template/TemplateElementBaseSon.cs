/*
 * Holds only a meeting id, which TemplateElementBase inherits and builds on.
 */
using MeldaVex.DapperFramework.Entity;

namespace MeldaVex.DapperFramework.Models.Template
{

    /// <summary>
    /// 模板元素基类以供GetCurrentLayout方法使用
    /// </summary>
    public class TemplateElementBaseSon
    {
        /// <summary>
        /// 会议编号
        /// </summary>
        public string MeetId
        {
            get;
            set;
        }
    }

}
