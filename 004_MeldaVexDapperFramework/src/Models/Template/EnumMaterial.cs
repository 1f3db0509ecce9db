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
        ElementMaterial = 1
    }
}
