/*
 * Lets the user pick a background picture for a template. Template must be set before activation,
 * because OnActivate copies its BackgroundPictureFile into PictureFile. For a custom template,
 * Submit checks the picture, uploads it and saves the returned URL in the template on the server.
 * For other templates it only keeps the local path, and SubmitWithoutUpload does the same for any
 * template. Any failure shows a toast and leaves the dialog open.
 */
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Models.Template;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using NLog;

namespace TalviRix.Client
{
    public class DirectorTemplateSettingViewModel : Screen
    {
        private readonly WindowAccessor windowAccessor;
        private readonly HttpAccessor httpAccessor;
        public DirectorTemplateSettingViewModel(WindowAccessor windowAccessor, HttpAccessor httpAccessor)
        {
            this.windowAccessor = windowAccessor;
            this.httpAccessor = httpAccessor;
        }
        /// <summary>
        /// 图片文件
        /// </summary>
        private string _PictureFile;
        public string PictureFile
        {
            get
            {
                return _PictureFile;
            }
            set
            {
                if (string.Equals(_PictureFile, value, StringComparison.Ordinal))
                    return;

                _PictureFile = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PictureFile)));
            }
        }
        /// <summary>
        /// 模板列表信息
        /// </summary>
        private TemplateInfoViewModel _Template;
        public TemplateInfoViewModel Template
        {
            get
            {
                return _Template;
            }
            set
            {
                if (object.Equals(_Template, value))
                    return;

                _Template = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Template)));
            }
        }
        /// <summary>
        /// 选择图片
        /// </summary>
        public void BrowseSelectPicture()
        {
            // Only the first picked file is used; its path replaces PictureFile.
            windowAccessor.OpenPictureFilesDialog(false).ForFirst(dd => PictureFile = dd);
        }
        /// <summary>
        /// 提交
        /// </summary>
        /// <returns></returns>
        public async Task Submit()
        {
            var template = Template.Template;
            try
            {
                if (Template.IsCustom)//自定义模板
                {
                    if (!string.IsNullOrWhiteSpace(PictureFile))
                    {
                        var fi = new FileInfo(PictureFile);
                        if (!fi.Exists)
                            throw new FileNotFoundException("图片文件不存在。", PictureFile);

                        // The limit is 2 * 1024 * 1024 = 2,097,152 bytes; a file of exactly that
                        // size passes, and one byte more fails.
                        if (fi.Length > 2 * 1024 * 1024)
                            throw new Exception("文件太大，请限制在2M内。");

                        TemplateImageInfo resp = await httpAccessor.AddTemplateImageAsync(fi.FullName);
                        template.BackgroundImage = resp.ImageUrl;
                    }
                    else
                    {
                        // An empty or whitespace-only path clears the custom template's background
                        // on the server.
                        template.BackgroundImage = null;
                    }
                    await httpAccessor.UpdateTemplateElement(template);
                }
                // Reached only after any upload and update have succeeded, so a failed submit
                // leaves the template's local path unchanged.
                Template.BackgroundPictureFile = PictureFile;
                TryClose();
            }
            catch (Exception ex)
            {
                windowAccessor.Toast("操作失败：" + ex.Message);
                logger.Error(ex);
            }
        }
        /// <summary>
        /// 提交方法
        /// </summary>
        public void SubmitWithoutUpload()
        {
            // Keeps only the local path, with no upload or server update, whatever kind of
            // template this is.
            Template.BackgroundPictureFile = PictureFile;
            TryClose();
        }
        /// <summary>
        /// 激活
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            PictureFile = Template.BackgroundPictureFile;
        }
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
    }
}
