namespace MeldaVex.DapperFramework.Models.Template
{
    /// <summary>
    /// Kind of template material.
    /// </summary>
    public enum EnumMaterial
    { 
        /// <summary>
        /// Plain text.
        /// </summary>
        Text = 0,
        /// <summary>
        /// Element material.
        /// </summary>
        ElementMaterial = 1,
        /// <summary>Name the client gives Text.</summary>
        文字 = Text,
        /// <summary>Name the client gives ElementMaterial (an image).</summary>
        图片 = ElementMaterial
    }
}
