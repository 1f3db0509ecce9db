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

        static App()
        {
            LayoutRenderer.Register<BuildConfigLayoutRenderer>("buildConfiguration");
            logger = LogManager.GetCurrentClassLogger();
        }

        public App()
        {
            logger.Debug("========== TalviRix.Client.App ==========");
        }


        public string _Path { get; set; } = Path.Combine(Environment.CurrentDirectory, @"ObsPushs\ObsPush\bin\64bit\config.ini");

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


        public void SetRecord()
        {
            string file_Path = IoC.Get<ConfigIniHelper>().ReadIniData("BASIC", "VideoPath", "", _Path);
            if (string.IsNullOrEmpty(file_Path))
            {
                string file_path = Path.Combine(Environment.CurrentDirectory, "TalviRixClient_Video");
                if (!Directory.Exists(file_path))
                {
                    Directory.CreateDirectory(file_path);
                }
                string to_slash = file_path.Replace("\\", "/");
                IoC.Get<ConfigIniHelper>().WriteIniData("BASIC", "VideoPath", to_slash, _Path);
            }
        }

        public void SetVimax()
        {
            string local_file = Path.Combine(Bag.WorkFolder, "data.db");
          
            string bQ_file = Path.Combine(Environment.CurrentDirectory, "Vimx_BQ\\data.db");
            if (!System.IO.File.Exists(local_file)){
                // 创建文件
                System.IO.FileInfo file = new System.IO.FileInfo(bQ_file);
                file.CopyTo(local_file, false);
                string bq_file = Bag.BQ_ImportFolder;
                if (!Directory.Exists(bq_file))
                {
                    Directory.CreateDirectory(bq_file);
                }
                DirectoryInfo folder = new DirectoryInfo(Bag.MyFolder);
                FileSystemInfo[] files = folder.GetFiles();

                // 遍历
                foreach (FileSystemInfo file1 in files)
                {
                    System.IO.File.Copy(file1.FullName, bq_file + "\\" + file1.Name, true); //3 参数为 覆盖 或 不覆盖 目标磁盘上已经存在的同名文件,true表示覆盖
                }
            }
        }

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
