/*
 * Describes a hotspot material: a base image file plus text materials and sections, where each
 * section holds text items tagged with a hotspot id. Cloning is deep. The hotspot clone copies
 * each text material and each section, and each section copies each of its items, so the copy
 * shares no list or list entry with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalviRix.Client.Models
{
    /// <summary>
    /// 热点图（图文）
    /// </summary>
    public class HotspotMaterialInfo : MaterialInfo
    {
        /// <summary>
        /// 热点底图文件相对路径
        /// </summary>
        public string File { get; set; }
        /// <summary>
        /// 文本集合
        /// </summary>
        public List<TextMaterialInfo> TextCollection { get; set; }
        /// <summary>
        /// 段落集合
        /// </summary>
        public List<HotspotSectionInfo> Sections { get; set; }

        /// <summary>
        /// Only the subclass fields are copied here. MaterialInfo.Clone fills in Id, Name, position
        /// and size afterwards.
        /// </summary>
        protected override MaterialInfo CloneProtected()
        {
            HotspotMaterialInfo material = new HotspotMaterialInfo();
            material.File = this.File;

            // A null list becomes an empty list in the copy, so a clone never has null
            // collections.
            if (this.TextCollection == null)
            {
                material.TextCollection = new List<TextMaterialInfo>();
            }
            else
            {
                // Each TextMaterialInfo.Clone returns the TextMaterialInfo built by its
                // CloneProtected, so the Cast succeeds. The copied items keep their original Ids.
                material.TextCollection = this.TextCollection.Select(dd => dd.Clone()).Cast<TextMaterialInfo>().ToList();
            }

            if (this.Sections == null)
            {
                material.Sections = new List<HotspotSectionInfo>();
            }
            else
            {
                material.Sections = this.Sections.Select(dd => dd.Clone()).Cast<HotspotSectionInfo>().ToList();
            }

            return material;
        }
    }

    /// <summary>
    /// 段落
    /// </summary>
    public class HotspotSectionInfo: ILiteDbMember,ICloneable
    {
        public List<HotspotSectionTextInfo> TextItems { get; set; }

        public object Clone()
        {
            var ret = new HotspotSectionInfo();
            // As in the hotspot clone, a null item list turns into an empty one.
            if (this.TextItems == null)
            {
                ret.TextItems = new List<HotspotSectionTextInfo>();
            }
            else
            {
                ret.TextItems = this.TextItems.Select(dd => dd.Clone()).Cast<HotspotSectionTextInfo>().ToList();
            }
            return ret;
        }
    }

    /// <summary>
    /// 段落文本
    /// </summary>
    public class HotspotSectionTextInfo:ILiteDbMember,ICloneable
    {
        /// <summary>
        /// 文本在热点图上的唯一编号
        /// </summary>
        public Guid HotspotId { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Guid is a value type and string is immutable, so this member-by-member copy is already
        /// independent of the source.
        /// </summary>
        public object Clone()
        {
            return new HotspotSectionTextInfo()
            {
                HotspotId = this.HotspotId,
                Text = this.Text
            };
        }
    }
}
