/*
 * View model that shows a hotspot material: an image thumbnail loaded from the material's file,
 * one TextMaterialViewModel per entry in its text collection, and its section list. Activation
 * calls LoadInfo, which rebuilds Thumb, Items and Sections from Material. Editing runs a dialog on
 * a clone and reloads only when the dialog returns true. ChangeSection relabels the existing items
 * by hotspot id and publishes a message. ReplaceTextMaterial swaps the selected text item for a
 * new one, updating both the model collection and Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalviRix.Client.Models;
using Caliburn.Micro;
using NLog;
using ELab.Widgets;
using Autofac;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// 热点编辑器的热点素材显示视图的模型视图。
    /// </summary>
    [ForModel(typeof(HotspotMaterialInfo))]
    public class HotspotMaterialViewModel:MaterialViewModel<HotspotMaterialInfo>
    {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ILifetimeScope lifetimeScope;
        private readonly IEventAggregator eventAggregator;
        private readonly WindowAccessor windowAccessor;


        /// <summary>
        /// Both services are resolved once here, and the scope is also kept for building the edit
        /// screen, text view models and clones later.
        /// </summary>
        public HotspotMaterialViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
            this.eventAggregator = lifetimeScope.Resolve<IEventAggregator>();
            windowAccessor = lifetimeScope.Resolve<WindowAccessor>();
        }


        public override bool CanDeleteMaterialResource => true;

        public override bool CanEditMaterial => true;

        private ImageSource _Thumb;
        public override ImageSource Thumb
        {
            get => _Thumb;
            set
            {
                // ImageRatio is raised as well because it is computed from Thumb.
                if (Equals(_Thumb, value)) return;
                _Thumb = value;
                OnPropertyChanged(nameof(ImageRatio));
                OnPropertyChanged(nameof(Thumb));
            }
        }

        /// <summary>
        /// A thumb 800 wide and 600 high gives 800 / 600 ≈ 1.33.
        /// </summary>
        public double ImageRatio => Thumb.Width / Thumb.Height;

        private MaterialViewModel _SelectedMaterial;

        public MaterialViewModel SelectedMaterial
        {
            get => _SelectedMaterial;
            set
            {
                if (Equals(_SelectedMaterial, value)) return;
                _SelectedMaterial = value;
                OnPropertyChanged(nameof(SelectedMaterial));
            }
        }

        /// <summary>
        /// 热点分段素材资料集
        /// </summary>
        private List<HotspotSectionInfo> _HotspotSections;
        public List<HotspotSectionInfo> Sections
        {
            get => _HotspotSections;
            private set
            {
                // Assigning the same list instance raises no change notification.
                if (Equals(Sections, value)) return;
                _HotspotSections = value;
                OnPropertyChanged(nameof(Sections));
            }
        }


        /// <summary>
        /// The collection is get-only, so LoadInfo clears and refills this one instance rather than
        /// replacing it.
        /// </summary>
        public BindableCollection<TextMaterialViewModel> Items { get; } = new BindableCollection<TextMaterialViewModel>();

        public bool CanDiagramResize => false;

        /// <summary>
        /// 切换热点分段
        /// </summary>
        /// <param name="section"></param>
        public void ChangeSection(HotspotSectionInfo section)
        {
            // A null section is ignored, and no message is published.
            if (section == null)
                return;

            foreach (var item in Items)
            {
                //修改热点文本
                var texts = section.TextItems;
                // When the section has no TextItems, every item is skipped, but the message below
                // is still published.
                if (texts == null)
                    continue;
                // Only entries whose HotspotId equals this item's material Id reach ForFirst,
                // which sets the item's DisplayName from the entry's Text.
                texts
                    .Where(dd => dd.HotspotId == item.Material.Id)
                    .ForFirst(dd => item.DisplayName = dd.Text);
            }

            //修改热点分段名称
            eventAggregator.PublishOnUIThread(new ReplaceHotspotSectionTextMsg(section));
        }

        public override async Task EditMaterialAsync()
        {
            //需要编辑，打开编辑器
            var editScreen = lifetimeScope.Resolve<HotspotEditViewModel>();
            // The dialog edits a clone, so cancelling leaves the current Material untouched.
            editScreen.Material = (HotspotMaterialInfo)Material.Clone();
            // ShowDialog returns a nullable bool, and only true commits; both false and null
            // discard the edit.
            if (windowAccessor.ShowDialog(editScreen) == true)
            {
                Material = editScreen.Material;
                LoadInfo();
            }
            // There is no real asynchronous work; this only satisfies the async Task signature.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Returns null when the file is missing or loading throws; failures are logged, not
        /// rethrown.
        /// </summary>
        private BitmapImage TryLoadImage(ImageType imageType)
        {
            BitmapImage image = null;
            try
            {
                var file = Material.File;
                if (File.Exists(file))
                {
                    image = ImageHelper.FromPath(file, imageType);
                }
                else
                {
                    logger.Debug("图片素材文件不存在：file = {0}", file);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return image;
        }


        internal void ReplaceTextMaterial(MaterialViewModel material)
        {
            // A null material, a null inner model, or an empty name is ignored.
            if (string.IsNullOrEmpty(material?.Material?.Name))
                return;
            // Replacement happens only when both the current selection and the incoming material
            // are text view models; otherwise nothing changes.
            if (SelectedMaterial is TextMaterialViewModel selectedText
                && material is TextMaterialViewModel incomingText)
            {
                // The new view model is built from the incoming model, then takes the selected
                // item's position and size so it appears in the same place.
                var newMaterial = incomingText.Material.ToViewModel(lifetimeScope) as TextMaterialViewModel;
                newMaterial.Left = selectedText.Left;
                newMaterial.Top = selectedText.Top;
                newMaterial.Width = selectedText.Width;
                newMaterial.Height = selectedText.Height;

                //修改数据成员
                Material.TextCollection?.Remove(selectedText.Material);
                // The model collection is updated first; when TextCollection is null, both calls
                // are skipped.
                Material.TextCollection?.Add(newMaterial.Material);

                //修改视图模型资料
                Items.Remove(selectedText);
                // The new item is appended at the end of Items and then becomes the selection.
                Items.Add(newMaterial);
                SelectedMaterial = newMaterial;

            }
        }

        public override void LoadInfo()
        {
            //加载图片素材
            Thumb = TryLoadImage(ImageType.View);

            //加载文本素材资料集
            Items.Clear();
            // Each text model is converted with the scope; the as cast gives null for any result
            // that is not a TextMaterialViewModel.
            var txts = from dd in Material.TextCollection
                       select dd.ToViewModel(lifetimeScope) as TextMaterialViewModel;
            Items.AddRange(txts);

            //热点素材分段集
            Sections = Material.Sections;
        }


        /// <summary>
        /// Returns a fresh instance resolved from the scope, with no state copied here.
        /// </summary>
        protected override MaterialViewModel CloneProtected()
        {
            return lifetimeScope.Resolve<HotspotMaterialViewModel>();
        }

        /// <summary>
        /// The base runs first, then LoadInfo, so every activation reloads thumbnail, texts and
        /// sections from Material.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            //加载图片及文本
            LoadInfo();
        }

    }
}
