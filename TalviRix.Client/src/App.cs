/*
 * Prepares the local environment when the WPF application starts. It ends leftover push-helper
 * processes, makes sure the push helper's config.ini names a recording folder, seeds the per-user
 * database and label images on first run, and starts a background update check. A static
 * constructor registers the NLog layout renderer before the class logger is fetched.
 * ObsPushConfigPath is resolved against the current directory when the App instance is built, so
 * it depends on the directory the process was launched from.
 */
using Autofac;
using Caliburn.Micro;
using RENRILIO.Widgets.TXLiteAV;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using TalviRix.Client.Models;
using NLog;
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using TalviRix.Client.Views;
using TalviRix.Client.Views.LiveBroadcast;
using ObvoDex.Widgets;
using NLog.LayoutRenderers;
using System.IO;
using System.Diagnostics;

namespace TalviRix.Client
{
    public partial class App : Application
    {
        private static readonly ILogger logger;

        /// <summary>
        /// Registration runs before the first logger is fetched, which is when NLog loads its
        /// configuration, so a layout that uses ${buildConfiguration} can be resolved.
        /// </summary>
        static App()
        {
            LayoutRenderer.Register<BuildConfigLayoutRenderer>("buildConfiguration");
            logger = LogManager.GetCurrentClassLogger();
        }

        public App()
        {
            logger.Debug("========== TalviRix.Client.App ==========");
        }


        public string ObsPushConfigPath { get; set; } = Path.Combine(Environment.CurrentDirectory, @"ObsPushs\ObsPush\bin\64bit\config.ini");

        /// <summary>
        /// Matches by substring, so any process whose name contains "TalviRixObsPush" is ended, not
        /// only one with that exact name.
        /// </summary>
        private void KillObsPush()
        {
            try
            {
                // 检查OBS进程是否存在，如果存在，则结束OBS
                System.Diagnostics.Process.GetProcesses()
                     .Where(dd => dd.ProcessName.Contains("TalviRixObsPush"))
                     .ToList()
                     .ForEach(dd =>
                     {
                         // Each kill is guarded on its own, so one process that cannot be ended
                         // does not stop the rest; the outer catch covers a failure while listing
                         // processes.
                         try
                         {
                             dd.Kill();
                         }
                         catch (Exception ex)
                         {
                             logger.Error(ex);
                         }
                     });

            }
            catch (Exception ex)
            {
                // 如果结束OBS，无权限的时候，会抛出异常
                logger.Error(ex);
            }
        }


        /// <summary>
        /// Writes VideoPath only when the ini value is empty or missing, and leaves an existing
        /// path untouched. The default folder under the current directory is created if needed and
        /// written with forward slashes, so C:\App\TalviRixClient_Video becomes
        /// C:/App/TalviRixClient_Video.
        /// </summary>
        public void SetRecord()
        {
            string videoPath = IoC.Get<ConfigIniHelper>().ReadIniData("BASIC", "VideoPath", "", ObsPushConfigPath);
            if (string.IsNullOrEmpty(videoPath))
            {
                string videoFolder = Path.Combine(Environment.CurrentDirectory, "TalviRixClient_Video");
                if (!Directory.Exists(videoFolder))
                {
                    Directory.CreateDirectory(videoFolder);
                }
                string to_slash = videoFolder.Replace("\\", "/");
                IoC.Get<ConfigIniHelper>().WriteIniData("BASIC", "VideoPath", to_slash, ObsPushConfigPath);
            }
        }

        /// <summary>
        /// Copies only when the per-user data.db does not exist yet, so the bundled database and
        /// the label images are seeded once and later starts keep the user's database. Bag's static
        /// constructor has already created WorkFolder, so the copy target directory exists. Images
        /// already in the import folder are overwritten.
        /// </summary>
        public void SetVimax()
        {
            string local_file = Path.Combine(Bag.WorkFolder, "data.db");
          
            string bundledDbFile = Path.Combine(Environment.CurrentDirectory, "Vimx_BQ\\data.db");
            if (!System.IO.File.Exists(local_file)){
                // 创建文件
                System.IO.FileInfo file = new System.IO.FileInfo(bundledDbFile);
                file.CopyTo(local_file, false);
                string importFolder = Bag.BQ_ImportFolder;
                if (!Directory.Exists(importFolder))
                {
                    Directory.CreateDirectory(importFolder);
                }
                DirectoryInfo folder = new DirectoryInfo(Bag.BQ_ImageFolder);
                FileSystemInfo[] files = folder.GetFiles();

                // 遍历
                foreach (FileSystemInfo imageFile in files)
                {
                    System.IO.File.Copy(imageFile.FullName, importFolder + "\\" + imageFile.Name, true); //3 参数为 覆盖 或 不覆盖 目标磁盘上已经存在的同名文件,true表示覆盖
                }
            }
        }

        /// <summary>
        /// The steps run in order: push processes are ended before their config.ini is edited, and
        /// then the database is seeded. CheckUpdateAsync is not awaited, so the update check
        /// continues in the background while startup returns.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);            
            logger.Debug("========== 多媒体视频会议系统 ==========");
            // 清除OBS进程
            KillObsPush();
            // 设置OBS默认录制文件夹
            SetRecord();          
            //文件存放地址
            SetVimax();
            UpdateChecker.CheckUpdateAsync();

        }
    }
}
