/*
 * Plain row holding a key, a limit identifier and its numeric limit.
 */
namespace MeldaVex.DapperFramework.Entity
{
    public class TalviRix_UserLimit
    {
        public int Id { get; set; }
        public int UserLimitId { get; set; }
        public int UserLimitNumber { get; set; }
    }
}
