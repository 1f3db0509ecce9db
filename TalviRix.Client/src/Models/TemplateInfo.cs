/*
 * Template record holding an ObjectId key, a name, the owning meeting id, a background image and
 * the list of materials placed on it.
 */
using LiteDB;
using System.Collections.Generic;

namespace TalviRix.Client.Models
{
    public class TemplateInfo : ILiteDbCollection, ILiteDbMember
    {
        public ObjectId Id { get; set; }
        public string Name { get; set; }
        public string MeetId { get; set; }
        /// <summary>
        /// 模板背景图片
        /// </summary>
        public string BackgroundImage { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new template can take materials without a null check.
        /// </summary>
        public List<MaterialInfo> Materials { get; set; } = new List<MaterialInfo>();

    }
}
