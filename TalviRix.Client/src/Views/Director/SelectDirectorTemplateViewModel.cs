/*
 * Lists the director templates of the current meeting and lets the user pick one. Activation
 * clears the list and reloads it from HttpAccessor using the meeting's id, wrapping each result in
 * a TemplateInfoViewModel, and deactivation clears it again. A click sets SelectTemplate, and
 * Submit stamps the meeting id on it before closing with true. Other actions open dialogs resolved
 * from the lifetime scope: cloning builds a new template from copied materials, settings edits a
 * template, and custom templates can be deleted or given a new background through HttpAccessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Models;
using Caliburn.Micro;
using ELab.Widgets;
using MeldaVex.DapperFramework.Models.Template;
using NLog;
using System.Windows.Input;
using System.IO;

namespace TalviRix.Client.Views.Director
{
    public class SelectDirectorTemplateViewModel : Screen
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly HttpAccessor httpAccessor;
        private readonly WindowAccessor windowAccessor;

        /// <summary>
        /// 模板 UI 集合
        /// </summary>
        public BindableCollection<TemplateInfoViewModel> Templates { get; } = new BindableCollection<TemplateInfoViewModel>();

        public SelectDirectorTemplateViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
            // Both accessors are resolved once here, while the dialog view models are resolved
            // from the scope again on each action.
            this.httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
            this.windowAccessor = lifetimeScope.Resolve<WindowAccessor>();
            DisplayName = "选择场景";
        }

        //保存的模板
        TemplateInfo _SavedTemplate;

        public TemplateInfo SavedTemplate
        {
            get => _SavedTemplate;
            private set
            {
                if (Equals(_SavedTemplate, value))
                    return;
                _SavedTemplate = value;
                NotifyOfPropertyChange(nameof(SavedTemplate));
            }
        }

        //选择的模板
        TemplateInfo _SelectTemplate;

        /// <summary>
        /// Set only by TemplateMouseLeftButtonDown. Submit throws while it is still null.
        /// </summary>
        public TemplateInfo SelectTemplate
        {
            get => _SelectTemplate;
            private set
            {
                if (Equals(_SelectTemplate, value))
                    return;
                _SelectTemplate = value;
                NotifyOfPropertyChange(nameof(SelectTemplate));
            }
        }
        /// <summary>
        /// 克隆模板
        /// </summary>
        public void CloneTemplateSetting(TemplateInfoViewModel template)
        {
            // Nothing happens for a missing row or for a row without a template.
            if (template?.Template == null)
                return;
            NewDirectorTemplateViewModel vm = lifetimeScope.Resolve<NewDirectorTemplateViewModel>();
            vm.DisplayName = template.Name;
            vm.DefaultBackgroundImage = template.BackgroundPictureFile;
            // Each material is copied through MaterialInfo.Clone, which keeps its Id, name,
            // position and size. Editing the new template therefore does not touch the source
            // template's material objects.
            foreach (var item in template.Template.Materials)
            {
                //加载相关信息到模板属性里
                MaterialInfo material = item.Clone() as MaterialInfo;
                var materialViewModel = material.ToViewModel(lifetimeScope);
                // Each converted material becomes an active item of the new-template dialog.
                vm.ActivateItem(materialViewModel);
            }
            // ShowDialog returns a nullable bool. Only true adds the saved template, while false
            // or null discards the copy.
            var showDialog = windowAccessor.ShowDialog(vm);
            if (showDialog == true)
            {
                // 添加一个模板 UI
                AddSelectTemplateUI(vm.SavedTemplate);
            }
        }

        public async Task DeleteCustomTemplate(TemplateInfoViewModel template)
        {
            if (template?.Template == null)
                return;
            // Non-custom templates are ignored without a prompt.
            if (!template.IsCustom)
                return;
            try
            {
                // The row is removed only after the user confirms and the server delete returns.
                // If the delete throws, the message is shown as a toast and the row stays.
                bool isok = await windowAccessor.ConfirmAsync("确定要删除模板：" + template.Name + "？", "删除模板");
                if (isok)
                {
                    await httpAccessor.DeleteTemplateElement(template.Template);
                    Templates.Remove(template);
                }
            }
            catch (Exception e)
            {
                windowAccessor.Toast(e.Message);
            }
        }

        public void ChangeTemplateBg(TemplateInfoViewModel template)
        {
            windowAccessor.OpenPictureFilesDialog(false).ForFirst(
                async dd =>
                {
                    try
                    {
                        // Only custom templates are uploaded and updated on the server. For any
                        // other template, only the displayed background changes locally.
                        if (template.IsCustom)
                        {
                            var tmp = template.Template;
                            FileInfo fi = new FileInfo(dd);
                            // 2 * 1024 * 1024 is 2,097,152 bytes, so a 2,097,153-byte picture is
                            // rejected before any upload and the toast shows the size message.
                            if (fi.Length > 2 * 1024 * 1024)
                                throw new Exception("文件太大，请限制在2M内。");
                            var resp = await httpAccessor.AddTemplateImageAsync(dd);
                            // The template object is changed before the update call. If that call
                            // throws, the in-memory template keeps the new URL while the displayed
                            // picture stays as it was.
                            tmp.BackgroundImage = resp.ImageUrl;
                            await httpAccessor.UpdateTemplateElement(tmp);
                        }
                        template.BackgroundPictureFile = dd;
                    }
                    catch(Exception e)
                    {
                        windowAccessor.Toast("修改背景图失败：" + e.Message);
                        logger.Error(e);
                    }                    
                });
        }
        /// <summary>
        /// 模板设置
        /// </summary>
        public void MoreTemplateSetting(TemplateInfoViewModel template)
        {
            if (template == null)
                return;
            //打开模板设置对话框
            var vm = lifetimeScope.Resolve<DirectorTemplateSettingViewModel>();
            // The dialog receives the row itself, not a copy.
            vm.Template = template;
            windowAccessor.ShowDialog(vm);
        }

        /// <summary>
        /// 添加模板 UI
        /// </summary>
        private void AddSelectTemplateUI(TemplateInfo template)
        {
            var viewModel = new TemplateInfoViewModel(template);
            // New templates go before the first row whose template has no MeetId, or at the end if
            // there is none. With rows A and B (meeting ids set) and C (null), the new row lands
            // at index 2, ahead of C.
            var first = Templates.FirstOrDefault(dd => dd.Template.MeetId == null);
            if (first == null)
            {
                Templates.Add(viewModel);
            }
            else
            {
                int index = Templates.IndexOf(first);
                Templates.Insert(index, viewModel);
            }
        }

        /// <summary>
        /// 加载模板信息
        /// </summary>
        private async void TryLoadData()
        {
            try
            {
                // Clearing before the await leaves the list empty while the request runs. It also
                // stays empty if the request fails, since errors are only logged.
                Templates.Clear();
                var result = await httpAccessor.MettingTemplateAsync(httpAccessor.Meeting.MeetId);
                // The query is lazy. AddRange enumerates it once, converting each result with
                // ToTemplateInfo.
                var stQuery = result.Select(tt => new TemplateInfoViewModel(tt.ToTemplateInfo()));
                Templates.AddRange(stQuery);
            }
            catch(Exception e)
            {
                logger.Error("SelectDirectorTemplateViewModel中TryLoadData方法" + e?.ToString());
            }
        }

        /// <summary>
        /// 选中模板
        /// </summary>
        public void TemplateMouseLeftButtonDown(MouseButtonEventArgs args, TemplateInfoViewModel template)
        {
            if (template == null)
                return;
            // Only records the choice; nothing is saved until Submit.
            SelectTemplate = template.Template;
        }

        /// <summary>
        /// 点击确认按钮
        /// </summary>
        /// <returns></returns>
        public async Task Submit()
        {
            if (SelectTemplate == null)
            {
                // Thrown before any change, so no template gets a meeting id without a selection.
                throw new ValidateException("必须要选择一个模板");
            }
            // Only the submitted template gets the current meeting id, stamped onto the shared
            // TemplateInfo object itself, not onto a copy; a template clicked before keeps its own.
            SelectTemplate.MeetId = httpAccessor.Meeting.MeetId;
            await Task.CompletedTask;
            // Closes with a true result, which a caller showing this as a dialog reads as
            // confirmation.
            TryClose(true);
        }

        /// <summary>
        /// 清理数据占用内存
        /// </summary>
        private void ClearData()
        {
            Templates.Clear();
        }
        /// <summary>
        /// 自定义主页打开
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            // TryLoadData is async void and is not awaited, so activation finishes before the
            // templates arrive.
            TryLoadData();
        }
        protected override void OnDeactivate(bool close)
        {
            //清理模板数据防占用内存
            ClearData();
            base.OnDeactivate(close);
        }
        /// <summary>
        /// NLog logger named after this class, used by the load and background handlers.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
