/*
 * Edits director and OBS settings in one dialog, each kept in a different place. The material
 * import folder lives in the local SettingInfo store, and the stream push address lives on the
 * server and is also broadcast over UDP to the director consoles. The recording path lives in the
 * OBS push config.ini, and the countdown switch and its duration live on the server. OnActivate
 * starts Time and TryLoad, two async void loads that run independently. Submit writes everything
 * back in a fixed order, closes only when every step succeeded, and does nothing until TryLoad has
 * stored setting.
 */
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using TalviRix.Client.Models;
using static TalviRix.Framework.ObsDirector.socketModelInfo;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.IMEntity;
using System;
using System.ComponentModel;
using System.IO;
using NLog;

namespace TalviRix.Client
{
    public class DirectorSettingViewModel : Screen
    {
        private readonly DataAccessor dataAccessor;
        private readonly WindowAccessor windowAccessor;
        private readonly ObsDirectorAccessor obsDirectorAccessor;
        private readonly HttpAccessor httpAccessor;
        private readonly ConfigIniHelper configIniHelper;

        /// <summary>
        /// Null until TryLoad completes. Submit checks it before doing anything and copies
        /// ImportFolder into it before saving it locally.
        /// </summary>
        private SettingInfo setting;//obs
        /// <summary>
        /// obs
        /// </summary>
        /// <param name="dataAccessor"></param>
        /// <param name="windowAccessor"></param>
        /// <param name="obsDirectorAccessor"></param>
        /// <param name="httpAccessor"></param>
        /// <param name="configIniHelper"></param>
        public DirectorSettingViewModel(DataAccessor dataAccessor, WindowAccessor windowAccessor, ObsDirectorAccessor obsDirectorAccessor, HttpAccessor httpAccessor, ConfigIniHelper configIniHelper)
        {
            this.dataAccessor = dataAccessor;
            this.windowAccessor = windowAccessor;
            this.obsDirectorAccessor = obsDirectorAccessor;
            this.httpAccessor = httpAccessor;
            this.configIniHelper = configIniHelper;
        }
        /// <summary>
        /// 展示会议列表信息
        /// </summary>
        public TalviRix_Meeting Meetings
        {
            get
            {
                return httpAccessor.Meeting;
            }
        }
        private string _ImportFolder;
        /// <summary>
        /// 导入素材目录
        /// </summary>
        public string ImportFolder
        {
            get
            {
                return _ImportFolder;
            }
            set
            {
                if (string.Equals(_ImportFolder, value, StringComparison.Ordinal))
                    return;

                _ImportFolder = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ImportFolder)));
            }
        }
        private string _SendAddressMessage;
        /// <summary>
        /// 推流地址
        /// </summary>
        public string SendAddressMessage
        {
            get
            {
                return _SendAddressMessage;
            }
            set
            {
                if (string.Equals(_SendAddressMessage, value, StringComparison.Ordinal))
                    return;

                _SendAddressMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendAddressMessage)));
            }
        }
        private string _RocdingAddressMessage;
        /// <summary>
        /// 录制地址
        /// </summary>
        public string RocdingAddressMessage
        {
            get
            {
                return _RocdingAddressMessage;
            }
            set
            {
                if (string.Equals(_RocdingAddressMessage, value, StringComparison.Ordinal))
                    return;

                _RocdingAddressMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RocdingAddressMessage)));
            }
        }
        /// <summary>
        /// Resolved against the process working directory, not the application folder. With a
        /// working directory of C:\App it becomes C:\App\ObsPushs\ObsPush\bin\64bit\config.ini.
        /// Both reading and writing the recording path use this file.
        /// </summary>
        private string _configPath = Path.Combine(Environment.CurrentDirectory, @"ObsPushs\ObsPush\bin\64bit\config.ini");
        /// <summary>
        /// 路径
        /// </summary>
        public string ObsPushConfigPath
        {
            get
            {
                return _configPath;
            }
            set
            {
                if (string.Equals(_configPath, value, StringComparison.Ordinal))
                    return;

                _configPath = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ObsPushConfigPath)));
            }
        }
        private bool _IsTimeCountDownEnabled = true;
        /// <summary>
        /// 倒计时
        /// </summary>
        public bool IsTimeCountDownEnabled
        {
            get
            {
                return _IsTimeCountDownEnabled;
            }
            set
            {
                if (_IsTimeCountDownEnabled == value)
                    return;

                _IsTimeCountDownEnabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsTimeCountDownEnabled)));
            }
        }
        /// <summary>
        /// Shown until Time() gets the server's value.
        /// </summary>
        private int _TimeCountDown = 15;
        /// <summary>
        /// 倒计时时间
        /// </summary>
        public int TimeCountDown
        {
            get
            {
                return _TimeCountDown;
            }
            set
            {
                if (_TimeCountDown == value)
                    return;

                _TimeCountDown = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TimeCountDown)));
            }
        }
        /// <summary>
        /// 导入素材选择文件夹方法
        /// </summary>
        public void BrowseSelectImportFolder()
        {
            // A cancelled dialog leaves ImportFolder as it was. Unlike the recording path, this
            // path keeps its backslashes.
            if (windowAccessor.FolderBrowserDialog(out string folderPath))
            {
                ImportFolder = folderPath;//加载出来文件夹路径
            }
        }
        /// <summary>
        /// 录制地址选择文件夹方法
        /// </summary>
        public void BrowseSelectImportFolder3()
        {
            if (windowAccessor.FolderBrowserDialog(out string folderPath))
            {
                //替换符号，让加载出来的文件夹路径为正确路径
                var newfolderPath = folderPath.Replace(@"\", "/");
                // For example D:\Videos\Rec becomes D:/Videos/Rec, which Submit writes as the
                // VideoPath key.
                RocdingAddressMessage = newfolderPath;//加载出来文件夹路径
            }
        }
        /// <summary>
        /// 查询倒计时
        /// </summary>
        public async void Time()
        {
            // This runs as async void, so a failed request or a null response is caught and
            // logged here and the countdown keeps its current values.
            try
            {
                TalviRix_CountDown countDown = await httpAccessor.SelectCountDownAsync();
                // The server values overwrite whatever the user has already changed in the
                // meantime.
                IsTimeCountDownEnabled = countDown.CountDown;
                TimeCountDown = countDown.CountDownTime;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// 提交
        /// </summary>
        public async void Submit()//OBS推流地址修改
        {
            try
            {
                // When nothing has loaded yet, Submit returns silently and the window stays open.
                if (setting != null)
                {
                    // Only the import folder is checked before anything is sent; an empty or
                    // missing folder stops the whole submit.
                    if (!Directory.Exists(ImportFolder))
                    {
                        windowAccessor.Toast("目录不存在：导入素材目录");
                        return;
                    }

                    var streamAddress = new TalviRix_StreamAddress
                    {
                        StreamAddress = SendAddressMessage
                    };

                    // The server is updated before the UDP broadcast. If the request throws, the
                    // broadcast and every later step are skipped, the error is shown as a toast
                    // and the window stays open.
                    await httpAccessor.UpdateSertamAddressAsync(streamAddress);

                    //发送UDP,让所有导播台更新推流地址
                    obsDirectorAccessor.UdpSend(SendAddressMessage, stPushStreamMsg_Push_Req.enum_PushStreamCommandID.SET_ADD_PUSH_STREAM);

                    var renrilio_Down = new TalviRix_CountDown
                    {
                        CountDownTime = TimeCountDown,
                        CountDown = IsTimeCountDownEnabled
                    };

                    // The countdown is saved only after the address steps succeed, so a failure
                    // there leaves the server's countdown unchanged.
                    await httpAccessor.UpdateCountDownAsync(renrilio_Down);

                    //更新录制路径
                    configIniHelper.WriteIniData("BASIC", "VideoPath", RocdingAddressMessage, ObsPushConfigPath);

                    // The local store is written last, just before closing, so it changes only
                    // when every earlier step has succeeded.
                    setting.ImportFolder = ImportFolder;
                    dataAccessor.Upsert(setting);
                    TryClose();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                windowAccessor.Toast(ex.Message);
            }
        }
        /// <summary>
        /// 是否开启倒计时
        /// </summary>
        /// <param name="onOff"></param>
        public void OffOnCountDownTime(bool onOff)
        {
            // Only the property changes here; the value reaches the server in Submit.
            IsTimeCountDownEnabled = onOff;
        }
        /// <summary>
        /// TryLoad
        /// </summary>
        private async void TryLoad()//OBS
        {
            try
            {
                // setting is kept only once everything has loaded, so Submit does nothing while
                // the load runs or after it failed.
                var loaded = dataAccessor.FindOne<SettingInfo>(null) ?? SettingInfo.Default;
                ImportFolder = loaded.ImportFolder;
                // A failed request, or a null result that throws on the next line, leaves setting
                // null, so Submit stays inert.
                var address = await httpAccessor.SelectSertamAddressAsync();
                SendAddressMessage = address.StreamAddress;
                // Reads the same key from the same file that Submit writes, so a saved recording
                // path shows up again the next time the dialog opens.
                RocdingAddressMessage = configIniHelper.ReadIniData("BASIC", "VideoPath", "", ObsPushConfigPath);
                setting = loaded;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// 激活执行Load
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            // Neither call is awaited. Both loads run at the same time and may finish in either
            // order.
            Time();
            TryLoad();
        }
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
    }
}
