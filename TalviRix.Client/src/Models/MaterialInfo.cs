using System.Diagnostics;

namespace TalviRix.Client.Models
{

    /// <summary>
    /// 素材基类
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public abstract class MaterialInfo : ILiteDbEntity, ILiteDbMember,System.ICloneable
    {
        /// <summary>
        /// 子类实现克隆
        /// </summary>
        /// <returns></returns>
        protected abstract MaterialInfo CloneProtected();
        public System.Guid Id { get; set; }
        /// <summary>
        /// 素材名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 素材在模板使用过程中的 X 坐标
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// 素材在模板使用过程中的 Y 坐标
        /// </summary>
        public double Y { get; set; }
        /// <summary>
        /// 素材在模板使用过程中的高度
        /// </summary>
        public double Height { get; set; }
        /// <summary>
        /// 素材在模板使用过程中的宽度
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Each subclass builds its own fields in CloneProtected; the shared fields are copied
        /// here. The Id is kept, so a clone has the same Id as its source.
        /// </summary>
        public object Clone()
        {
            MaterialInfo material = CloneProtected();
            material.Id = this.Id;
            material.Name = this.Name;
            material.X = this.X;
            material.Y = this.Y;
            material.Height = this.Height;
            material.Width = this.Width;
            return material;
        }
    }
}
