/*
 * Defines a template element record that LiteDB stores with TemplateId as its document key, and
 * whose key Newtonsoft serializes through ObjectIdConverter. It inherits MeetId from
 * TemplateElementBaseSon and adds a name, element positions and a thumbnail URL.
 */
using LiteDB;
using Newtonsoft.Json;
using TalviRix.Client.Models;

namespace MeldaVex.DapperFramework.Models.Template
{

    /// <summary>
    /// 模板元素
    /// </summary>
    public class TemplateElementBase : TemplateElementBaseSon
    {
        /// <summary>
        /// 模板名称 (可空)
        /// </summary>
        public string TemplateName
        {
            get;
            set;
        }

        /// <summary>
        /// 会议模板主键
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId TemplateId
        {
            // A new instance holds the default ObjectId until a caller assigns one.
            get;
            set;
        }

        /// <summary>
        /// 元素位置坐标
        /// </summary>
        public ElementLocation[] ElementLocation
        {
            get;
            set;
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        public string ImageUrl
        {
            get;
            set;
        }
    }

}
