namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Settings for the break countdown.
    /// </summary>
    public class TalviRix_CountDown
    {
        /// <summary>
        /// 课间倒计时主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 课间倒计时格式
        /// </summary>
        public int CountDownTime { get; set; }

        /// <summary>
        /// 课间倒计时是否开启
        /// </summary>
        public bool CountDown { get; set; }
    }

}
