namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Pull-stream address picked by the front end; StreamAddress holds the complete URL, so
    /// nothing is appended to it.
    /// </summary>
    public class TalviRix_StreamAddress
    {
        /// <summary>
        /// 获取或设置 前端地址流主键
        /// </summary>
        public int StreamAddressID { get; set; }

        /// <summary>
        /// 获取或设置 完整拉流地址
        /// </summary>
        public string StreamAddress { get; set; }
    }
}
