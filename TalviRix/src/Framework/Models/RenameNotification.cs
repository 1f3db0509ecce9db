/*
 * Pairs a guid string with a new name. The constructor takes the guid first and the name second.
 */
namespace TalviRix.Framework.Models
{
    public class RenameNotification
    {
        public RenameNotification(string _guid, string newName)
        {
            rename = newName;
            guid = _guid;
        }

        public string guid { get; set; }

        public string rename { get; set; }
    }
}
