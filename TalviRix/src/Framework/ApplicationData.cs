/*
 * Holds the meeting roles, built once in the constructor as two id/name pairs with ids "5" and
 * "6". MeetRole_TYPE_LIST hands out that same list instance, so callers can change its contents.
 */
using System.Collections.Generic;

namespace TalviRix.Framework
{
    public class ApplicationData
    {
        public List<MeetRole> MeetRole_TYPE_LIST
        {
            get { return MeetRoleTypeList; }
        }

        private List<MeetRole> MeetRoleTypeList = new List<MeetRole>();

        public ApplicationData()
        {
            MeetRoleTypeList.Add(new MeetRole("5", "导播"));
            MeetRoleTypeList.Add(new MeetRole("6", "助教"));
        }
    }

    /// <summary>
    /// Mutable id/name pair. Both values are strings, and the constructor stores them through the
    /// property setters.
    /// </summary>
    public class MeetRole
    {
        private string id;
        private string name;

        public string ID { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }

        public MeetRole(string id, string name)
        {
            this.ID = id;
            this.Name = name;
        }
    }
}
