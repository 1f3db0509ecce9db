using System;

namespace MeldaVex.DapperFramework.Models.Template
{
    /// <summary>
    /// Position and size of one material element on a template.
    /// </summary>
    public class ElementLocation
    {
        /// <summary>
        /// 元素Id
        /// </summary>
        public Guid ElementId { get; set; }

        /// <summary>
        /// 元素名称
        /// </summary>
        public string ElementName { get; set; }

        /// <summary>
        /// 元素类型
        /// </summary>
        public EnumMaterial ElementType { get; set; }

        /// <summary>
        /// 文字大小
        /// </summary>
        public int Text { get; set; }

        public int OffsetX { get; set; }

        public int OffsetY { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
