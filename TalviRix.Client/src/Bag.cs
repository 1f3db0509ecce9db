/*
 * Holds application-wide identifiers, folder paths and a brush, all computed once in the static
 * constructor on first use of any member. The constructor also creates the work folder, so the
 * database seeding in App and DataAccessor can rely on it existing.
 */
using System;
using System.Windows.Media;
using System.IO;

namespace TalviRix.Client
{
    public static class Bag
    {
        static Bag()
        {
            AppId = "obvodex.yuntong";

            //工作目录
            WorkFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "obvodex", "YunTong");

            //导入目录
            ImportFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "YunTong", "ImportData");

            // This is a subfolder of ImportFolder, under the user's documents folder.
            BQ_ImportFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "YunTong", "ImportData", "标签");

            BQ_ImageFolder = Path.Combine(Environment.CurrentDirectory, "Vimx_BQ_Image");

            DirectorMaterialHolderBrush = new BrushConverter().ConvertFromString("#1e2227") as Brush;

            // CreateDirectory also creates missing parent folders and does nothing when the folder
            // already exists.
            Directory.CreateDirectory(WorkFolder);     
        }

        

        public static string AppId { get; }
        
        public static string WorkFolder { get; }

        public static string ImportFolder { get; }

        public static string BQ_ImportFolder { get; }

        public static string BQ_ImageFolder { get; }

        public static bool AutoEnterMeeting { get; set; }

        public static Brush DirectorMaterialHolderBrush { get; }
    }
}
