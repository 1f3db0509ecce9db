/*
 * Settings record with an ObjectId key and an import folder path. A static Default instance takes
 * its folder from Bag.ImportFolder the first time the type is used.
 */
using LiteDB;

namespace TalviRix.Client.Models
{
    public class SettingInfo:ILiteDbCollection,ILiteDbMember
    {
        internal static SettingInfo Default;
        static SettingInfo()
        {
            Default = new SettingInfo()
            {
                //车间音视频转换临时文件存放路径
                ImportFolder = Bag.ImportFolder
            };
        }
        public ObjectId Id { get; set; }
        /// <summary>
        /// 车间音视频转换临时文件存放路径
        /// </summary>
        public string ImportFolder { get; set; }
    }
}
