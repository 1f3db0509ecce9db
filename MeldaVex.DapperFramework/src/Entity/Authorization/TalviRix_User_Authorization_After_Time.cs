/*
 * Row pairing an Id and a user's UserGuId with an optional authorization end time.
 */
using System;

namespace MeldaVex.DapperFramework.Entity.Authorization
{
    public class TalviRix_User_Authorization_After_Time
    {
        public int Id { get; set; }

        public string UserGuId { get; set; }
        
        public DateTime? UserAuthorizationEndTime { get; set; }
    }
}
