/*
 * Plain row pairing an authorization-time id with its display name, plus a key.
 */
namespace MeldaVex.DapperFramework.Entity
{
    public class TalviRix_User_Authorization_Time
    {
        public int Id { get; set; }
        public int AuthorizationTimeId { get; set; }
        public string AuthorizationTimeName { get; set; }
    }
}
