/*
 * Backs a dialog that builds a new director template. Each added text or image material becomes an
 * active item of the Caliburn.Micro conductor, and SelectedMaterial decides whether deletion is
 * allowed. Submit validates the name and the item count, uploads a chosen local background picture
 * and posts the template through HttpAccessor. It then keeps the result in SavedTemplate and
 * closes with a true result. Validation failures are toasted; other errors are logged and toasted,
 * and the dialog stays open.
 */
using Autofac;
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using LiteDB;
using NLog;
using System;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows;
using ELab.Widgets;

namespace TalviRix.Client.Views
{
    public class NewDirectorTemplateViewModel : Conductor<MaterialViewModel>.Collection.AllActive
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly HttpAccessor httpAccessor;
        private readonly WindowAccessor windowAccessor;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 初始化类的新实例。
        /// </summary>
        public NewDirectorTemplateViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
            this.httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
            this.windowAccessor = lifetimeScope.Resolve<WindowAccessor>();
            // DisplayName doubles as the template name; Submit copies it into TemplateInfo.Name
            // and rejects it when empty.
            DisplayName = "新建模板";
        }

        private TemplateInfo _SavedTemplate;
        /// <summary>
        /// 成功新建的导演配置模板。
        /// </summary>
        public TemplateInfo SavedTemplate
        {
            get { return _SavedTemplate; }
            // Only a successful Submit assigns this, right before closing, so it stays null unless
            // the insert succeeded.
            private set
            {
                if (object.Equals(_SavedTemplate, value))
                    return;
                _SavedTemplate = value;
                OnPropertyChanged(ViewModel.SavedTemplate);
            }
        }

        private string _DefaultBackgroundImage;
        /// <summary>
        /// 设置或获取此导演配置模板的背景图片。
        /// </summary>
        public string DefaultBackgroundImage
        {
            get { return _DefaultBackgroundImage; }
            set
            {
                if (System.StringComparer.Ordinal.Equals(_DefaultBackgroundImage, value))
                    return;
                _DefaultBackgroundImage = value;
                OnPropertyChanged(ViewModel.DefaultBackgroundImage);
            }
        }

        private MaterialViewModel _SelectedMaterial;
        /// <summary>
        /// 设置或获取当前选中的素材。
        /// </summary>
        public MaterialViewModel SelectedMaterial
        {
            get { return _SelectedMaterial; }
            set
            {
                if (object.Equals(_SelectedMaterial, value))
                    return;
                _SelectedMaterial = value;
                // Raising CanDeleteMaterial lets Caliburn.Micro re-check the guard of
                // DeleteMaterial whenever the selection moves.
                OnPropertyChanged(ViewModel.CanDeleteMaterial);
                OnPropertyChanged(ViewModel.SelectedMaterial);
            }
        }

        public bool CanDiagramResize => true;

        /// <summary>
        /// 选择背景图片。
        /// </summary>
        public void BrowseBgImage()
        {
            // The picked path is only stored here; Submit later decides whether to upload it or
            // keep it as a URL.
            windowAccessor.OpenPictureFilesDialog(false).ForFirst(dd => DefaultBackgroundImage = dd);
        }

        /// <summary>
        /// 添加文本素材。
        /// </summary>
        public void AddTextMaterial()
        {
            // Placed at the top left, 1880 wide and 120 high, with a fresh Guid so materials with
            // identical names stay distinct.
            var info = new TextMaterialInfo { X = 20, Y = 20, Width = 1880, Height = 120, Name = "文本素材", Id = Guid.NewGuid() };
            var model = info.ToViewModel(lifetimeScope) as TextMaterialViewModel;
            model.LoadInfo();
            // ActivateItem adds the model to Items, which Submit turns into the template's
            // material list.
            ActivateItem(model);
            SelectedMaterial = model;
        }

        /// <summary>
        /// 添加多媒体素材。
        /// </summary>
        public void AddImageMaterial()
        {
            // Starts at Y 150, just below a default text material, which ends at 20 + 120 = 140.
            var info = new ImageMaterialInfo { X = 20, Y = 150, Width = 640, Height = 480, Name = "多媒体素材", Id = Guid.NewGuid() };
            var model = info.ToViewModel(lifetimeScope) as ImageMaterialViewModel;
            model.LoadInfo();
            ActivateItem(model);
            SelectedMaterial = model;
        }

        public bool CanDeleteMaterial => SelectedMaterial != null;
        public void DeleteMaterial()
        {
            if (SelectedMaterial == null)
                return;

            // Closing deactivation removes the item from Items in an AllActive conductor, so it is
            // left out of the submitted materials.
            DeactivateItem(SelectedMaterial, close: true);
        }

        public async Task Submit()
        {
            try
            {
                // Throws ValidateException before any network call, so a nameless or empty
                // template sends nothing.
                ValidateForm();
                // MeetId is null when no meeting is current, and the materials keep the order of
                // Items.
                var template = new TemplateInfo
                {
                    Id = ObjectId.NewObjectId(),
                    Name = DisplayName,
                    MeetId = httpAccessor.Meeting?.MeetId,
                    Materials = Items.Select(dd => dd.Material).ToList(),
                };
                if (!String.IsNullOrEmpty(DefaultBackgroundImage))
                {
                    var path = DefaultBackgroundImage;
                    // The path must be absolute; a relative string makes the Uri constructor
                    // throw, and the general catch below toasts it.
                    var url = new Uri(path);
                    // A non-file URI, such as an http address, is stored unchanged without upload.
                    if (url.IsFile)
                    {
                        var fileInfo = new FileInfo(path);
                        if (!fileInfo.Exists)
                            throw new FileNotFoundException("图片不存在。", path);
                        // The limit is 2 * 1024 * 1024 = 2,097,152 bytes; a file of exactly that
                        // size passes.
                        if(fileInfo.Length> 2 * 1024 * 1024)
                            throw new Exception("文件太大，请限制在 2M 大小以内。");
                        // The returned ImageUrl replaces the local path in the template.
                        var templateImageInfo = await httpAccessor.AddTemplateImageAsync(fileInfo.FullName);
                        template.BackgroundImage = templateImageInfo.ImageUrl;
                    }
                    else
                        template.BackgroundImage = path;
                }

                await httpAccessor.InsertTemplateElement(template);

                SavedTemplate = template;

                // Closing with true tells whoever opened the dialog that SavedTemplate is filled.
                TryClose(true);
            }
            catch (ValidateException vex)
            {
                windowAccessor.Toast(vex.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                windowAccessor.Toast(ex.Message);
            }
        }

        private void ValidateForm()
        {
            if (string.IsNullOrEmpty(this.DisplayName))
                throw new ValidateException("模板名称不能为空。");
            if (Items.Count == 0)
                throw new ValidateException("素材个数不能为空。");
        }
    }
}
