/*
 * Backs the material management screen. It loads the current meeting's templates and a fixed set
 * of resource groups, then fills a keyed cache of material view models for the selected group. The
 * materials come from local database rows, from files in the import folder, or from live meeting
 * members. The cache feeds a reactive pipeline that filters by search text, sorts by OrderIndex,
 * pages, and binds the current page into Materials, starting and stopping camera playback as items
 * enter and leave the page. Activation hooks TRTC and websocket events, connects the pipeline and
 * loads data; deactivation unhooks, stops players and disposes the pipeline. Guest cameras are
 * ordered by a chain of meetOrder ids, which a websocket command rewrites to move one guest to the
 * front.
 */
using Autofac;
using Caliburn.Micro;
using DynamicData;
using DynamicData.Binding;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Models;
using TalviRix.Client.Views;
using TalviRix.Client.Views.Director;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Models.Template;
using LiteDB;
using ManageLiteAV;
using NAudio.Wave;
using NLog;
using SunTaiLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TheRx;
using RENRILIO.Widgets;

namespace TalviRix.Client
{
    /// <summary>
    /// A Caliburn.Micro screen whose OnActivate and OnDeactivate overrides bracket all event wiring
    /// and the material pipeline.
    /// </summary>
    public class MaterialManageViewModel : Screen
    {
        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The scope resolves both the accessors below and every dialog and material view model
        /// that the commands create.
        /// </summary>
        private readonly ILifetimeScope lifetimeScope;
        private readonly IEventAggregator eventAggregator;
        private readonly DataAccessor dataAccessor;
        private readonly WindowAccessor windowAccessor;
        private readonly TrtcAccessor trtcAccessor;
        private readonly HttpAccessor httpAccessor;

        /// <summary>
        /// Holds the templates whose MeetId matched the current meeting at load time, plus any
        /// added later through the dialogs.
        /// </summary>
        public BindableCollection<TemplateInfoViewModel> Templates { get; } = new BindableCollection<TemplateInfoViewModel>();
        public BindableCollection<ImportResourcesGroup> Groups { get; } = new BindableCollection<ImportResourcesGroup>();

        /// <summary>
        /// The bound output of the pipeline: only the current page of the filtered, sorted cache,
        /// not the whole cache.
        /// </summary>
        public ObservableCollectionExtended<MaterialViewModel> Materials { get; } = new ObservableCollectionExtended<MaterialViewModel>();

        /// <summary>
        /// Master store for the selected group's materials, keyed by each view model's Key.
        /// AddOrUpdate with an existing key replaces that entry, so re-adding a guest's stream does
        /// not duplicate it.
        /// </summary>
        private readonly SourceCache<MaterialViewModel, string> materialsCache = new SourceCache<MaterialViewModel, string>(tt => tt.Key);

        /// <summary>
        /// Starts on page 1 with five items. The pipeline reads page changes from it and also
        /// writes each paged response back into it.
        /// </summary>
        public PageParameterData PageParameters { get; } = new PageParameterData(1, material_page_size);

        public MaterialManageViewModel(ILifetimeScope lifetimeScope)
        {
            DisplayName = "素材";
            this.lifetimeScope = lifetimeScope;
            eventAggregator = lifetimeScope.Resolve<IEventAggregator>();
            trtcAccessor = lifetimeScope.Resolve<TrtcAccessor>();
            httpAccessor = lifetimeScope.Resolve<HttpAccessor>();

            dataAccessor = lifetimeScope.Resolve<DataAccessor>();
            windowAccessor = lifetimeScope.Resolve<WindowAccessor>();
        }

        private bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // Raises change notification only when the value really differs. AddResource sets
                // it true for file imports and resets it at the end.
                if (isBusy != value)
                {
                    isBusy = value;
                    NotifyOfPropertyChange(nameof(IsBusy));
                }
            }
        }

        public TalviRix_User RenrilioUser => httpAccessor.TalviRixUser;

        private TemplateInfoViewModel selectedTemplate;
        public TemplateInfoViewModel SelectedTemplate
        {
            get => selectedTemplate;
            set
            {
                if (Equals(selectedTemplate, value))
                    return;
                selectedTemplate = value;
                NotifyOfPropertyChange(nameof(SelectedTemplate));
            }
        }

        private ImportResourcesGroup selectedGroup;
        public ImportResourcesGroup SelectedGroup
        {
            get => selectedGroup;
            set
            {
                if (Equals(selectedGroup, value))
                    return;
                selectedGroup = value;
                // CanAddResource is derived from the group, so it is notified here as well,
                // letting the add command re-evaluate.
                NotifyOfPropertyChange(nameof(CanAddResource));
                NotifyOfPropertyChange(nameof(SelectedGroup));
            }
        }
        private MaterialViewModel selectedMaterial;
        public MaterialViewModel SelectedMaterial
        {
            get => selectedMaterial;
            set
            {
                if (Equals(selectedMaterial, value))
                    return;
                selectedMaterial = value;
                NotifyOfPropertyChange(nameof(SelectedMaterial));
            }
        }

        /// <summary>
        /// Holds the last template clicked in the list. It is written to the database when a
        /// different template is clicked, not when it is edited.
        /// </summary>
        private TemplateInfoViewModel before_one_not_saved_material;
        public TemplateInfoViewModel Before_One_Not_Saved_Material
        {
            get
            {
                return before_one_not_saved_material;
            }
            set
            {
                if (Equals(before_one_not_saved_material, value))
                    return;
                before_one_not_saved_material = value;
                NotifyOfPropertyChange(nameof(Before_One_Not_Saved_Material));
            }
        }

        /// <summary>
        /// 复制模板
        /// </summary>
        public void CloneTemplateSetting(TemplateInfoViewModel template)
        {
            // Templates without a backing TemplateInfo have nothing to clone, so the call returns
            // quietly.
            if (template?.Template == null) return;

            var vm = lifetimeScope.Resolve<NewDirectorTemplateViewModel>();
            vm.DisplayName = template.Name;
            vm.DefaultBackgroundImage = template.BackgroundPictureFile;
            // Each material is cloned before it is wrapped, so the new template's dialog works on
            // its own MaterialInfo objects instead of the source template's.
            foreach (var info in template.Template.Materials)
            {
                var md = info.Clone() as MaterialInfo;
                var mvm = md.ToViewModel(lifetimeScope);
                vm.ActivateItem(mvm);
            }

            // Only an explicit true from the dialog adds the saved template; false or null leaves
            // the list unchanged.
            var result = windowAccessor.ShowDialog(vm);
            if (result == true)
            {
                AddTemplateUI(vm.SavedTemplate);
            }
        }

        /// <summary>
        /// 删除自定义模板
        /// </summary>
        public async Task DeleteCustomTemplate(TemplateInfoViewModel template)
        {
            // Only custom templates with a backing TemplateInfo can be deleted; all others return
            // without asking.
            if (template?.Template == null) return;
            if (!template.IsCustom) return;

            try
            {
                var isok = await windowAccessor.ConfirmAsync($"确定要删除模板：{template.Name}？", "删除模板");
                if (isok)
                {
                    // The entry leaves the list first and the database row, found by Id, goes
                    // second. An exception from the confirm or the delete is shown as a toast
                    // instead of propagating.
                    Templates.Remove(template);
                    dataAccessor.Delete<TemplateInfo>(template.Template.Id);
                }
            }
            catch (Exception ex)
            {
                windowAccessor.Toast(ex.Message);
            }
        }

        /// <summary>
        /// 模板改名
        /// </summary>
        public void UpdateTemplateName(TemplateInfoViewModel template)
        {
            var vm = lifetimeScope.Resolve<EntryViewModel>();
            vm.DisplayName = "修改模板名称";
            vm.Text = template.Name;
            // Runs when the rename dialog is submitted. It returns true after both the server
            // update and the local upsert succeed, and false after restoring the old name.
            vm.SubmitContinue = async () =>
            {
                var oldName = template.Template.Name;
                try
                {
                    // tmp is the same object as template.Template, so the name is already changed
                    // in memory before the server call. If the save fails, the old name is put
                    // back.
                    var tmp = template.Template;
                    tmp.Name = vm.Text;

                    await httpAccessor.UpdateTemplateElement(tmp);
                    dataAccessor.Upsert(template.Template);
                    template.Template.Name = vm.Text;
                    template.ReloadThumb();

                    return true;
                }
                catch (Exception ex)
                {
                    template.Template.Name = oldName;
                    windowAccessor.Toast($"修改模板名称失败：{ex.Message}");
                    logger.Error(ex);
                    return false;
                }
            };
            windowAccessor.ShowDialog(vm);
        }

        /// <summary>
        /// 模板换图
        /// </summary>
        public void ChangeTemplateBg(TemplateInfoViewModel template)
        {
            // Only the first picked file is used. The lambda is async, so the method returns
            // before the upload finishes, and every error is handled inside the lambda.
            windowAccessor.OpenPictureFilesDialog(false).ForFirst(async dd =>
            {
                var oldImage = template.Template?.BackgroundImage;
                try
                {
                    if (template.IsCustom)
                    {
                        var tmp = template.Template;
                        var fi = new FileInfo(dd);
                        // 2097152 bytes is 2 × 1024 × 1024, the 2M limit the message names. A
                        // larger file throws before any upload and lands in the catch below.
                        if (fi.Length > 2097152)
                            throw new Exception("文件太大，请限制在2M内。");

                        // Custom templates upload the image and store the returned URL on the
                        // template, both on the server and in the local database; a failed save
                        // puts the old URL back. Other templates only change the local preview
                        // file.
                        var resp = await httpAccessor.AddTemplateImageAsync(dd);

                        tmp.BackgroundImage = resp.ImageUrl;
                        await httpAccessor.UpdateTemplateElement(tmp);
                        dataAccessor.Upsert(template.Template);
                    }

                    // Reached after a successful custom save, or directly for non-custom
                    // templates, so the local preview always points at the chosen file.
                    template.BackgroundPictureFile = dd;
                }
                catch (Exception ex)
                {
                    // Only custom templates changed BackgroundImage, so only they need the old
                    // value put back.
                    if (template.IsCustom) template.Template.BackgroundImage = oldImage;
                    windowAccessor.Toast($"修改背景图失败：{ex.Message}");
                    logger.Error(ex);
                }
            });
        }

        public void MoreTemplateSetting(TemplateInfoViewModel template)
        {
            if (template == null) return;

            // The dialog's result is not checked, and nothing is saved here after it closes.
            var vm = lifetimeScope.Resolve<DirectorTemplateSettingViewModel>();
            vm.Template = template;
            windowAccessor.ShowDialog(vm);
        }

        /// <summary>
        /// Rebuilds the cache for the selected group from scratch. It is called on group selection,
        /// after imports, and from TryLoadData.
        /// </summary>
        public void GroupChanged()
        {
            if (SelectedGroup == null) return;
            // Captured once, so every text row is compared against the same meeting id.
            var meetId = httpAccessor.Meeting?.MeetId;
            try
            {
                // Clearing the search makes every material of the new group visible once the
                // filter's 300 ms throttle passes.
                SearchText = null;
                // Edit batches the clear and the adds into one change set, so the pipeline
                // re-sorts and re-pages once per switch.
                materialsCache.Edit(cache =>
                {
                    materialsCache.Clear();
                    if (SelectedGroup is TextResourceGroup textGroup)
                    {
                        var list = dataAccessor.Where<TextMaterialInfo>(dd => meetId == dd.MeetId);
                        var query = list.Select(dd => dd.ToViewModel(lifetimeScope));
                        materialsCache.AddOrUpdate(query);
                    }
                    if (SelectedGroup is HotspotGroup hsg)
                    {
                        // Hotspot rows store File relative to Bag.ImportFolder, as AddResource
                        // writes it. The full path is rebuilt on the loaded objects before they
                        // are wrapped, so a stored 标签\a.png becomes ImportFolder\标签\a.png.
                        var col = dataAccessor.FindAll<HotspotMaterialInfo>();
                        foreach (var m in col)
                        {
                            m.File = Path.Combine(Bag.ImportFolder, m.File);
                        }
                        var query = col.Select(dd => dd.ToViewModel(lifetimeScope));
                        materialsCache.AddOrUpdate(query);
                    }
                    else if (SelectedGroup is FileReourceGroup fgroup)
                    {
                        // The import folder comes from the saved settings, or the default when
                        // none are saved. Each file group reads its own subfolder named after the
                        // group, such as ImportFolder\图片, created empty if missing so enumeration
                        // does not fail.
                        var setting = dataAccessor.FindOne<SettingInfo>() ?? SettingInfo.Default;
                        var path = Path.Combine(setting.ImportFolder, fgroup.DisplayName);
                        DirectoryInfo di = new DirectoryInfo(path);
                        if (!di.Exists)
                            di.Create();
                        // Every file found in the folder is passed to the group's CreateMaterial
                        // and then wrapped as a view model.
                        var query = di.EnumerateFiles().Select(ff => (ff, fm: fgroup.CreateMaterial(lifetimeScope, ff)))
                                      .Select(a => a.fm.ToViewModel(lifetimeScope));

                        materialsCache.AddOrUpdate(query);
                    }
                    else if (SelectedGroup is CameraResourceGroup cgroup)
                    {
                        // Pairs each live TRTC member with its meeting record by member id.
                        // Members without a record are dropped by the inner join, and the director
                        // is excluded, so only guests get camera materials.
                        var query = trtcAccessor.MeetMembers.Join(httpAccessor.MeetUserMembers,
                            mm => mm.Key,
                            mum => mum.MeetMembersId,
                            (mm, mum) => (mm, mum)
                        ).Where(a => !a.mum.IsDirector())
                            .Select(a => cgroup.CreateMaterial(lifetimeScope, a.mum, a.mm.Value));
                        var fList = query.ToList();
                        // For the first guest, in join order, whose screen share is on, a second
                        // material on the sub stream is built with a 屏幕共享 name prefix and placed
                        // at the front of the list.
                        query.OfType<TrtcMaterialViewModel>().Where(dd => dd.TrtcMember.IsShareScreenOn).ForFirst(dd =>
                        {
                            var vm = cgroup.CreateMaterial(lifetimeScope, dd.MemberInfo, dd.TrtcMember);
                            vm.OrderIndex = -1;
                            vm.StreamType = TRTCVideoStreamType.TRTCVideoStreamTypeSub;
                            vm.Material.Name = $"屏幕共享 {vm.Material.Name}";
                            fList.Insert(0, vm);
                        });
                        // Numbers the list by the meetOrder chain, which also overwrites the -1
                        // set above. ToArray enumerates the sort again, which gives the same order
                        // because the sort reads only the links, not OrderIndex.
                        var all = SortAndSetIndexTrtcMaterial(fList).ToArray();

                        materialsCache.AddOrUpdate(all);
                    }
                    else if (SelectedGroup is MultiCameraReourceGroup mcg)
                    {
                        // The combined view is a single material; its info is loaded and playback
                        // started when the pipeline adds it to the page.
                        var vm = lifetimeScope.Resolve<MultiCameraMaterialViewModel>();
                        materialsCache.AddOrUpdate(vm);
                    }
                });
            }
            catch (Exception ex)
            {
                // Any failure while rebuilding is only logged; it is not shown to the user.
                logger.Error(ex);
            }
        }

        public void TemplateMouseLeftButtonDown(TemplateInfoViewModel template)
        {
            if (template == null) return;
            // Saving the previous template here persists the edits made while it was selected,
            // once the user moves to another template.
            if (Before_One_Not_Saved_Material != null)
            {
                var mt = Before_One_Not_Saved_Material.Template;
                dataAccessor.Upsert(mt);
            }
            Before_One_Not_Saved_Material = template;
            eventAggregator.PublishOnUIThread(new ChangeTemplateMsg(template));
        }

        public void MaterialMouseLeftButtonDown(MouseButtonEventArgs args, MaterialViewModel material)
        {
            // Only a double click replaces a material. Null args also fail this check, since null
            // is not 2.
            if (args?.ClickCount != 2) return;
            if (material == null) return;
            eventAggregator.PublishOnUIThread(new ReplaceMaterialMsg(material));
        }

        /// <summary>
        /// Applies the same insertion rule as AddTemplateUI to the select dialog's list: before the
        /// first template with no MeetId, or at the end when there is none.
        /// </summary>
        private void AddSelectTemplateUI(TemplateInfo template, SelectDirectorTemplateViewModel selectDirectorTemplateView)
        {
            //选之前没有保存的，下一次会自动清除
            var tmp = new TemplateInfoViewModel(template);
            var first = selectDirectorTemplateView.Templates.FirstOrDefault(dd => dd.Template.MeetId == null);
            if (first == null)
            {
                selectDirectorTemplateView.Templates.Add(tmp);
            }
            else
            {
                var idx = selectDirectorTemplateView.Templates.IndexOf(first);
                selectDirectorTemplateView.Templates.Insert(idx, tmp);
            }
        }
        /// <summary>
        /// 选择模板
        /// </summary>
        public void SelectTemplate()
        {
            try
            {
                var vm = lifetimeScope.Resolve<SelectDirectorTemplateViewModel>();
                var r = windowAccessor.ShowDialog(vm);
                if (r == true)
                {
                    var item = vm.SelectTemplate;
                    var selected = AddTemplateUI(item);
                    // The picked template is written to the local database after its list entry
                    // exists.
                    dataAccessor.Upsert(item);
                    // Passing through null makes the setter raise a notification for the newly
                    // added entry.
                    this.SelectedTemplate = null;
                    this.SelectedTemplate = selected;
                }
            }
            catch (Exception ex)
            {
                logger.Error($"SelectTemplate错误{ex}");
            }
        }
        public void NewTemplate()
        {
            var vm = lifetimeScope.Resolve<NewDirectorTemplateViewModel>();
            var r = windowAccessor.ShowDialog(vm);
            if (r == true)
            {
                AddTemplateUI(vm.SavedTemplate);
            }
        }

        /// <summary>
        /// Delegates to the selected group, and is false when no group is selected.
        /// </summary>
        public bool CanAddResource => SelectedGroup?.CanAddResource == true;
        public async Task AddResource()
        {
            if (SelectedGroup == null) return;
            // Imports need a current meeting; without a meeting id the method does nothing.
            if (httpAccessor.Meeting?.MeetId == null) return;
            var _meetId = httpAccessor.Meeting.MeetId;

            try
            {
                switch (SelectedGroup)
                {
                    case HotspotGroup hsg:
                        var ff = windowAccessor.OpenFileDialog(hsg.FileExtensionFilter, false);
                        // Because the lambda runs as async void, AddResource reaches its end and
                        // resets IsBusy before the copy and the edit dialog finish.
                        ff.ForFirst(async jfile =>
                        {
                            // The lambda runs as async void, which the outer try cannot catch, so
                            // a failed copy is caught and logged here.
                            try
                            {
                                // The file is copied to ImportFolder\<group>\<name>, but the
                                // material stores the relative <group>\<name>. GroupChanged
                                // rebuilds the full path from it, so a.png in 标签 is stored as
                                // 标签\a.png.
                                var aimPath = Path.Combine(Bag.ImportFolder, hsg.DisplayName, Path.GetFileName(jfile));
                                var targetFile = Path.Combine(hsg.DisplayName, Path.GetFileName(jfile));
                                var targetFolder = Path.Combine(Bag.ImportFolder, hsg.DisplayName);
                                if (!Directory.Exists(targetFolder))
                                {
                                    Directory.CreateDirectory(targetFolder);
                                }
                                await LocalHelper.CopyToAsync(jfile, aimPath);
                                // The edit dialog receives a new material with a fresh Guid. Only
                                // a true result reloads the group from the database.
                                var editVm = lifetimeScope.Resolve<HotspotEditViewModel>();
                                editVm.Material = new HotspotMaterialInfo()
                                {
                                    Id = Guid.NewGuid(),
                                    File = targetFile
                                };

                                var result = windowAccessor.ShowDialog(editVm);
                                if (result == true)
                                {
                                    GroupChanged();
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error(ex);
                            }
                        });
                        break;
                    case FileReourceGroup fgroup:
                        // Several files may be chosen; null means the dialog was cancelled and
                        // nothing is imported.
                        var filenames = windowAccessor.OpenFileDialog(fgroup.FileExtensionFilter, true);
                        if (filenames != null)
                        {
                            IsBusy = true;
                            // File groups copy into the settings import folder, while hotspots use
                            // Bag.ImportFolder.
                            var importFolder = (dataAccessor.FindOne<SettingInfo>() ?? SettingInfo.Default).ImportFolder;
                            foreach (var f in filenames)
                            {
                                var aimPath = Path.Combine(importFolder, fgroup.DisplayName, Path.GetFileName(f));
                                var folder = Path.Combine(importFolder, fgroup.DisplayName);
                                if (!Directory.Exists(folder))
                                {
                                    Directory.CreateDirectory(folder);
                                }
                                // Files are copied one at a time in order. The first failed copy
                                // jumps to the outer catch, skipping the remaining files and the
                                // reload.
                                await LocalHelper.CopyToAsync(f, aimPath);
                            }
                            // The whole group is reloaded from disk, so the new files appear
                            // through the same path as at load time.
                            GroupChanged();
                        }
                        break;
                    case TextResourceGroup textGroup:
                        var vm = lifetimeScope.Resolve<TextFontViewModel>();
                        vm.DisplayName = "添加文本素材";
                        vm.Text = "新建文本";
                        // Runs on submit and builds the text material from the dialog's text,
                        // size, family and colour channels, tied to the current meeting.
                        vm.SubmitContinue = async () =>
                        {
                            var tmodel = new TextMaterialInfo
                            {
                                Name = vm.Text,
                                MeetId = _meetId,
                                FontSize = vm.Size,
                                FontFamily = vm.Family,
                                R = vm.Color.R,
                                G = vm.Color.G,
                                B = vm.Color.B,
                            };
                            try
                            {
                                // Upsert's bool decides success. On success the new item goes
                                // straight into the cache instead of reloading the group.
                                if (dataAccessor.Upsert(tmodel))
                                {
                                    var tm = tmodel.ToViewModel(lifetimeScope);
                                    materialsCache.AddOrUpdate(tm);
                                    return true;
                                }
                                else
                                {
                                    await windowAccessor.AlertAsync("保存失败！");
                                    return false;
                                }
                            }
                            catch (System.IO.IOException)
                            {
                                // An IOException from the database file gets its own message and a
                                // false result.
                                await windowAccessor.AlertAsync("数据库文件读写错误，可能文件被占用。", "保存失败！");
                                return false;
                            }
                        };
                        windowAccessor.ShowDialog(vm);
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // Reached after every branch, including failures caught above, so a file import does
            // not leave the screen busy.
            IsBusy = false;
        }

        public async Task DeleteMaterialResource(MaterialViewModel material)
        {
            // Hotspot and text materials are deleted by Id from the database, while image, video
            // and mp3 materials are deleted as files on disk. Each cache entry is removed only
            // after its delete succeeds, and other material types are ignored.
            try
            {
                if (material is HotspotMaterialViewModel hmvm)
                {
                    if (dataAccessor.Delete<HotspotMaterialInfo>(hmvm.Material.Id))
                    {
                        materialsCache.Remove(material);
                    }
                    else
                    {
                        await windowAccessor.AlertAsync("删除失败。");
                    }
                }
                else if (material is TextMaterialViewModel tvm)
                {
                    if (dataAccessor.Delete<TextMaterialInfo>(tvm.Material.Id))
                    {
                        materialsCache.Remove(material);
                    }
                    else
                    {
                        await windowAccessor.AlertAsync("删除失败。");
                    }
                }
                else if (material is ImageMaterialViewModel imvm)
                {
                    // A file already missing from disk leaves the entry in the cache and reports
                    // nothing.
                    if (File.Exists(imvm?.Material?.File))
                    {
                        File.Delete(imvm.Material.File);
                        materialsCache.Remove(material);
                    }
                }
                else if (material is VideoMaterialViewModel vmvm)
                {
                    if (File.Exists(vmvm?.Material?.File))
                    {
                        File.Delete(vmvm.Material.File);
                        materialsCache.Remove(material);
                    }
                }
                else if (material is MusicMP3MaterialViewModel mmvm)
                {
                    if (File.Exists(mmvm?.Material?.File))
                    {
                        File.Delete(mmvm.Material.File);
                        materialsCache.Remove(material);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a locked file on delete, is logged and shown as a toast.
                logger.Error(ex);
                windowAccessor.Toast(ex.Message);
            }
        }

        private string searchText;
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                // Ordinal comparison means only an exact text change notifies, and each
                // notification restarts the filter throttle.
                if (string.Equals(searchText, value, StringComparison.Ordinal))
                    return;

                searchText = value;

                NotifyOfPropertyChange(nameof(SearchText));
            }
        }

        /// <summary>
        /// Builds the predicate for the cache filter. Null or empty text lets every material
        /// through; otherwise DisplayName must contain the text ignoring case, so "png" matches
        /// "Photo.PNG".
        /// </summary>
        public static Func<MaterialViewModel, bool> MaterialFilter(string searchText)
        {
            if (string.IsNullOrEmpty(searchText)) return _ => true;
            return t => t.DisplayName.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Default page size, used both for PageParameters and for the pipeline's first page
        /// request.
        /// </summary>
        const int material_page_size = 5;

        /// <summary>
        /// Subscription created in OnActivate and disposed in OnDeactivate.
        /// </summary>
        private IDisposable materialConnect;

        private IDisposable ConnectMaterialsList()
        {
            // Emits the current text at once, because of the true argument, and then after each
            // 300 ms pause in changes. Each value becomes a new filter predicate.
            var _filterMaterial = this.WhenValueChanged(t => t.SearchText, true)
                                    .Throttle(TimeSpan.FromMilliseconds(300))
                                    .Select(MaterialFilter);

            // Builds a page request from the current page and size. The start value gives page 1
            // of size 5 before any change, repeats are dropped, and sampling at 100 ms passes on
            // only the latest request in each interval.
            var _paginationProvider = PageParameters.WhenChanged(vm => vm.PageSize, vm => vm.CurrentPage, (_, size, pge) => new PageRequest(pge, size))
                .StartWith(new PageRequest(1, material_page_size))
                .DistinctUntilChanged()
                .Sample(TimeSpan.FromMilliseconds(100));
            // Cache changes flow through the filter, an ascending OrderIndex sort and paging. They
            // then move to the UI thread, where the page response updates PageParameters and the
            // page is bound into Materials.
            return materialsCache.Connect()
                                .Filter(_filterMaterial)
                                .Sort(SortExpressionComparer<MaterialViewModel>.Ascending(dd => dd.OrderIndex))
                                .Page(_paginationProvider)
                                .ObserveOn(DispatcherScheduler.Instance)
                                .Do(changes => PageParameters.Update(changes.Response))
                                .Bind(Materials)
                                .OnItemAdded(dd =>
                                {
                                    if (dd is TrtcMaterialViewModel tmvm)
                                        tmvm.Play();
                                    if (dd is MultiCameraMaterialViewModel mtvm)
                                    {
                                        mtvm.LoadInfo();
                                        mtvm.Play();
                                    }
                                })
                                .OnItemRemoved(dd =>
                                    {
                                        if (dd is TrtcMaterialViewModel tmvm)
                                            tmvm.Stop();
                                        if (dd is MultiCameraMaterialViewModel mtvm)
                                            mtvm.Stop();
                                    })
                                .Subscribe();
        }

        /// <summary>
        /// Keeps guest camera materials in step with TRTC. A camera event maps to the big stream
        /// and a share-screen event to the sub stream. The key probed is the stream type's name
        /// followed by the user id, so a share event for u1 gives TRTCVideoStreamTypeSubu1.
        /// </summary>
        private async Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs args)
        {
            try
            {
                if (SelectedGroup is CameraResourceGroup crg)
                {
                    if (args.Operate == TrtcOperateType.Camera
                        || args.Operate == TrtcOperateType.ShareScreen)
                    {
                        var vmtype = args.Operate == TrtcOperateType.Camera
                            ? TRTCVideoStreamType.TRTCVideoStreamTypeBig
                            : TRTCVideoStreamType.TRTCVideoStreamTypeSub;
                        var vmkey = $"{vmtype}{args.UserId}";

                        if (args.State)//加入
                        {
                            // A cached entry under this key means the stream is already shown, so
                            // a repeated join is ignored.
                            if (materialsCache.Keys.Contains(vmkey))
                                return;

                            // Looks up the joining user among live members that have meeting
                            // records, skipping the director. With no match, nothing is added.
                            var fQuery = trtcAccessor.MeetMembers
                                .Join(httpAccessor.MeetUserMembers,
                                    mm => mm.Key,
                                    mum => mum.MeetMembersId,
                                    (mm, mum) => (mm, mum)
                                    )
                                .Where(a => a.mum.MeetMembersId == args.UserId && !a.mum.IsDirector())
                                .Select(a => crg.CreateMaterial(lifetimeScope, a.mum, a.mm.Value));

                            fQuery.ForFirst(dd =>
                            {
                                dd.StreamType = vmtype;
                                materialsCache.AddOrUpdate(dd);
                            });
                        }
                        else//离開
                        {
                            // Leaving removes only the entry for that stream type, so ending a
                            // screen share keeps the user's camera material.
                            materialsCache.Remove(vmkey);
                        }
                    }
                    await Task.CompletedTask;
                }
            }
            catch (Exception ex)
            {
                logger.Error("绑定素材筛选分页TrtcAccessor_StateChanged出错" + ex?.ToString());
            }

        }

        /// <summary>
        /// Handles websocket commands only while the guest group is shown. The first operating user
        /// id is the guest to move to the front.
        /// </summary>
        private async void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e)
        {
            if (!(SelectedGroup is CameraResourceGroup)) return;

            var args = e.Args;
            var uid = args.SocketCommand.OperatingUserGuid.FirstOrDefault();
            if (uid == null) return;

            try
            {
                //主持人
                if (args.Command == CustomCommand.DermeetSelectAttendeeSecretary)
                {
                    // The secretary selection is refreshed through the server first, and the local
                    // order is changed afterwards.
                    await httpAccessor.MeetSelectSecretaryAsync();
                    UpdateAttendeeModelSort(uid);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings; as this handler is async void, nothing else
                // could observe them.
                logger.Warn(ex);
            }
        }

        /// <summary>
        /// Moves the guest with topId to the front by relinking the meetOrder chain. The guest gets
        /// an empty meetOrder, the old head points at the guest, and the guest's former successor
        /// points at its former predecessor. With A,B,C,D and topId C, this gives C,A,B,D, provided
        /// the links already form that chain.
        /// </summary>
        private void UpdateAttendeeModelSort(string topId)
        {
            if (topId == null) return;
            // Cast assumes every cached material is a TrtcMaterialViewModel; the handler only
            // reaches here while the guest group is selected. The whole cache is taken in its
            // shown order, not only the current page.
            var arrayUserItems = materialsCache.Items.Cast<TrtcMaterialViewModel>().OrderBy(dd => dd.OrderIndex).ToArray();
            var toppingUserItem = arrayUserItems.FirstOrDefault(dd => dd.MemberInfo.MeetMembersId == topId);
            var firestUserItem = arrayUserItems.FirstOrDefault();
            if (firestUserItem == null || toppingUserItem == null) return;
            // A guest that is already first, or is missing, needs no change.
            if (firestUserItem == toppingUserItem) return;

            var idx = arrayUserItems.IndexOf(toppingUserItem);
            TrtcMaterialViewModel prevUser = null;
            // Since the guest is not first, idx is at least 1 and a predecessor always exists; a
            // successor exists unless the guest is last.
            var idx_prev = idx - 1;
            if (idx_prev >= 0)
            {
                prevUser = arrayUserItems[idx_prev];
            }
            TrtcMaterialViewModel nextUser = null;
            var idx_next = idx + 1;
            if (idx_next < arrayUserItems.Length)
            {
                nextUser = arrayUserItems[idx_next];
            }

            firestUserItem.MemberInfo.meetOrder = toppingUserItem.MemberInfo.MeetMembersId;
            toppingUserItem.MemberInfo.meetOrder = string.Empty;
            // When the guest was last, there is no successor to relink.
            if (prevUser != null && nextUser != null)
            {
                nextUser.MemberInfo.meetOrder = prevUser.MemberInfo.MeetMembersId;
            }

            // Every guest is renumbered, then the cache is refreshed so the sorted pages show the
            // new order.
            SortAndSetIndexTrtcMaterial(arrayUserItems);
            materialsCache.Refresh();
        }

        /// <summary>
        /// Orders guests by following the meetOrder chain. The head has an empty meetOrder, and
        /// each next guest's meetOrder equals the previous guest's MeetMembersId, so A(""), B("A"),
        /// C("B") yields A,B,C. Items the chain does not reach follow in source order, and items
        /// without MemberInfo come last.
        /// </summary>
        private IEnumerable<TrtcMaterialViewModel> SortTrtcMaterial(IEnumerable<TrtcMaterialViewModel> source)
        {
            List<TrtcMaterialViewModel> orded = new List<TrtcMaterialViewModel>(source.Where(dd => dd?.MemberInfo != null));
            List<TrtcMaterialViewModel> no_order = new List<TrtcMaterialViewModel>(source.Where(dd => dd?.MemberInfo == null));

            // Only the first item with an empty meetOrder starts the chain; with none, the order
            // falls back to the source order.
            var top = orded.FirstOrDefault(dd => dd.MemberInfo.meetOrder == string.Empty);
            if (top != null)
            {
                orded.Remove(top);
                yield return top;
                var prev = top;
                while (true)
                {
                    // Each found item is removed, so a link back to an earlier guest finds nothing
                    // and ends the loop instead of cycling.
                    var next = orded.FirstOrDefault(dd => dd.MemberInfo.meetOrder == prev.MemberInfo.MeetMembersId);

                    if (next == null)
                    {
                        break;
                    }
                    else
                    {
                        orded.Remove(next);
                        yield return next;
                        prev = next;
                    }
                }
            }
            foreach (var m in orded)
                yield return m;

            foreach (var m in no_order)
                yield return m;
        }

        /// <summary>
        /// Assigns OrderIndex 0, 1, 2… in chain order, which the pipeline's sort then uses. The
        /// returned sequence is the lazy sort itself, so enumerating it runs the sort again.
        /// </summary>
        private IEnumerable<TrtcMaterialViewModel> SortAndSetIndexTrtcMaterial(IEnumerable<TrtcMaterialViewModel> source)
        {
            var idx = 0;
            var sorted = SortTrtcMaterial(source);
            foreach (var m in sorted)
            {
                m.OrderIndex = idx++;
            }
            return sorted;
        }
        /// <summary>
        /// Inserts before the first template with a null MeetId, or appends when there is none, and
        /// returns the new entry so callers can select it.
        /// </summary>
        private TemplateInfoViewModel AddTemplateUI(TemplateInfo template)
        {
            //选之前没有保存的，下一次会自动清除
            var tmp = new TemplateInfoViewModel(template);
            var first = Templates.FirstOrDefault(dd => dd.Template.MeetId == null);
            if (first == null)
            {
                Templates.Add(tmp);
            }
            else
            {
                var idx = Templates.IndexOf(first);
                Templates.Insert(idx, tmp);
            }
            return tmp;
        }

        private void TryLoadData()
        {
            // Groups are rebuilt before the try, so they still load when template loading fails.
            Groups.Clear();
            Groups.AddRange(EachResourceGroup());

            try
            {
                //1.加载模板
                Templates.Clear();
                var alltemplates = dataAccessor.FindAll<TemplateInfo>();
                var templateData = alltemplates.Where(x => x.MeetId == httpAccessor.Meeting.MeetId).ToList();
                var templates = templateData.Select(dd => new TemplateInfoViewModel(dd));
                Templates.AddRange(templates);
                // The first template of the current meeting becomes selected, if there is one.
                Templates.ForFirst(dd => SelectedTemplate = dd);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            // The first group is the text group, per EachResourceGroup's order, so the screen
            // opens on text materials.
            Groups.ForFirst(dd =>
            {
                SelectedGroup = dd;
                GroupChanged();
            });
        }
        private void ClearData()
        {
            Templates.Clear();
            // Only the current page is stopped here; items off the page were stopped when they
            // left it, or never started.
            Materials?.OfType<IPlayableMaterial>().ToArray().ForEach(dd =>
            {
                dd.Stop();
            });
            materialsCache.Clear();
        }
        protected override void OnActivate()
        {
            // Events are hooked and the pipeline is connected before TryLoadData, so the first
            // load flows into Materials and starts camera playback.
            trtcAccessor.StateChanged += TrtcAccessor_StateChanged;
            httpAccessor.WsMessageReceived += HttpAccessor_WsMessageReceived;
            base.OnActivate();
            materialConnect = ConnectMaterialsList();
            TryLoadData();
        }

        protected override void OnDeactivate(bool close)
        {
            // Unhooks before clearing, so no later TRTC or websocket event refills the cache, then
            // stops players and disposes the pipeline.
            trtcAccessor.StateChanged -= TrtcAccessor_StateChanged;
            httpAccessor.WsMessageReceived -= HttpAccessor_WsMessageReceived;

            ClearData();
            materialConnect?.Dispose();
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Yields a new set of groups on each call, in a fixed order: text, hotspot, image, video,
        /// audio, guest camera and combined. The three file groups differ only in folder name,
        /// extension filter and the MaterialInfo type each file becomes.
        /// </summary>
        internal static IEnumerable<ImportResourcesGroup> EachResourceGroup()
        {
            yield return new TextResourceGroup { DisplayName = "文本" };
            yield return new HotspotGroup
            {
                DisplayName = "标签",
                FileExtensionFilter = "图片格式|*.BMP;*.JPG;*.GIF;*.PNG",
                CreateMaterialFunc = (ll, ff) => new HotspotMaterialInfo
                {
                    Name = ff.Name,
                    File = ff.FullName,
                },
            };
            yield return new FileReourceGroup
            {
                DisplayName = "图片",
                FileExtensionFilter = "图片格式|*.BMP;*.JPG;*.GIF;*.PNG",
                CreateMaterialFunc = (ll, ff) => new ImageMaterialInfo
                {
                    Name = ff.Name,
                    File = ff.FullName,
                },
            };
            yield return new FileReourceGroup
            {
                DisplayName = "视频",
                FileExtensionFilter = "视频格式|*.mp4;*.avi;*.mp3",
                CreateMaterialFunc = (ll, ff) => new VideoMaterialInfo
                {
                    Name = ff.Name,
                    File = ff.FullName,
                },
            };
            yield return new FileReourceGroup
            {
                DisplayName = "音频",
                FileExtensionFilter = "音频格式|*.mp3",
                CreateMaterialFunc = (ll, ff) => new Mp3MaterialInfo
                {
                    Name = ff.Name,
                    File = ff.FullName,
                },
            };
            yield return new CameraResourceGroup { DisplayName = "嘉宾" };
            yield return new MultiCameraReourceGroup { DisplayName = "组合" };
        }

    }

}
