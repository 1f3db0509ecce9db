/*
 * Fixed data for a material manager layout: eight template entries, six group entries and eight
 * material entries, each an anonymous object.
 */
namespace TalviRix.Client.ViewModels.Design
{
    class MaterialManageDesign
    {
        public bool IsBusy { get; set; }

        /// <summary>
        /// The entries carry only Name, or DisplayName for the groups, so only bindings to those
        /// names find a value. The properties are typed object and settable, so any list can
        /// replace them.
        /// </summary>
        public object Templates { get; set; } = new object[]
        {
            new { Name = "图片素材1" },
            new { Name = "视频素材2" },
            new { Name = "专家摄像头3" },
            new { Name = "专家摄像头4" },
            new { Name = "专家摄像头5" },
            new { Name = "专家摄像头6" },
            new { Name = "专家摄像头7" },
            new { Name = "专家摄像头8" },
        };

        public object Groups { get; set; } = new object[]
        {
            new { DisplayName = "文本" },
            new { DisplayName = "标签" },
            new { DisplayName = "图片" },
            new { DisplayName = "视频" },
            new { DisplayName = "专家" },
            new { DisplayName = "组合" }
        };

        public object Materials { get; set; } = new object[]
        {
            new { Name = "图片1.png" },
            new { Name = "视频2.avi" },
            new { Name = "专家摄像头3" },
            new { Name = "专家摄像头4" },
            new { Name = "专家摄像头5" },
            new { Name = "专家摄像头6" },
            new { Name = "专家摄像头7" },
            new { Name = "专家摄像头8" },
        };
    }
}
