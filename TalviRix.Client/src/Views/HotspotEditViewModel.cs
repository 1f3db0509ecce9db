/*
 * Drives the hotspot editing window for one HotspotMaterialInfo. On activation it loads the
 * picture file, turns the material's stored text entries into active child text view models, and
 * copies its sections into a bindable list. The user then adds or removes text labels and
 * sections. Submit writes the children and sections back into the same Material object and saves
 * it through DataAccessor. Material must be assigned before the screen is activated, because
 * TryLoad reads it.
 */
using Autofac;
using Caliburn.Micro;
using ELab.Widgets;
using TalviRix.Client.Models;
using NLog;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace TalviRix.Client.Views
{
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class HotspotEditViewModel : Conductor<TextMaterialViewModel>.Collection.AllActive, IWidgetScreen
    {
        /// <summary>
        /// The lifetime scope builds child view models and dialogs, the window accessor shows
        /// dialogs and toasts, and the data accessor saves the material on submit.
        /// </summary>
        public HotspotEditViewModel(ILifetimeScope lifetimeScope, WindowAccessor windowAccessor, DataAccessor dataAccessor)
        {
            this.lifetimeScope = lifetimeScope;
            this.windowAccessor = windowAccessor;
            this.dataAccessor = dataAccessor;
        }

        public HotspotMaterialInfo Material
        {
            get => _Material;
            set
            {
                if (Equals(_Material, value))
                    return;
                _Material = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Material)));
            }
        }

        /// <summary>
        /// Also raises CanEditText, because that guard is computed from this property and the bound
        /// UI would otherwise keep its stale value.
        /// </summary>
        public TextMaterialViewModel SelectedMaterial
        {
            get => _SelectedMaterial;
            set
            {
                if (Equals(_SelectedMaterial, value))
                    return;
                _SelectedMaterial = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanEditText)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMaterial)));
            }
        }

        public BitmapImage Thumb
        {
            get => _Thumb;
            set
            {
                if (Equals(_Thumb, value))
                    return;
                _Thumb = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Thumb)));
            }
        }

        public BindableCollection<HotspotSectionInfo> Sections { get; } = new BindableCollection<HotspotSectionInfo>();

        public HotspotSectionInfo SelectedSection
        {
            get => _SelectedSection;
            set
            {
                if (Equals(_SelectedSection, value))
                    return;
                _SelectedSection = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedSection)));
            }
        }

        public bool CanDiagramResize => true;

        /// <summary>
        /// Creates a text label with a fresh id at a fixed default size of 200 by 50, placed at
        /// (10, 20). It wraps the label in a view model through the lifetime scope and activates
        /// it, which adds it to Items. CanSubmit is raised again because it depends on Items.Count.
        /// </summary>
        public void AddTextHotspot()
        {
            var vm = new TextMaterialInfo 
            { 
                Id = Guid.NewGuid(),
                Height = 50,
                Width = 200,
                X = 10,
                Y = 20,
                Name = "文本标签"
            }.ToViewModel(lifetimeScope) as TextMaterialViewModel;

            ActivateItem(vm);
            NotifyOfPropertyChange(nameof(CanSubmit));
        }

        public void DeleteTextHotspot()
        {
            // With no selection nothing happens; otherwise closing the item removes it from Items,
            // so a later submit no longer includes its material.
            if (SelectedMaterial is null)
                return;

            DeactivateItem(SelectedMaterial, true);
            NotifyOfPropertyChange(nameof(CanSubmit));
        }

        public bool CanEditText => SelectedMaterial != null;

        public async Task EditText()
        {
            // Matches the CanEditText guard: without a selected label there is nothing to edit.
            if (SelectedMaterial == null)
                return;

            await SelectedMaterial.EditMaterialAsync();
        }

        public void AddSection()
        {
            // Opens the section editor over the materials of all current text labels. Only when
            // the dialog returns true is each editor row, including rows with empty text, turned
            // into a HotspotSectionTextInfo keyed by hotspot id and stored as one new section.
            var sectionEditVm = lifetimeScope.Resolve<HotspotSectionEditViewModel>();
            sectionEditVm.Hotspots = Items.Select(dd => dd.Material).ToArray();

            var r = windowAccessor.ShowDialog(sectionEditVm);
            if (r.GetValueOrDefault())
            {
                var texts = sectionEditVm.Items.Select(dd => new HotspotSectionTextInfo 
                {
                    HotspotId = dd.SpotId,
                    Text = dd.Text
                });

                // ToList materialises the lazy projection right away, so the section keeps the
                // texts as they were when the dialog closed.
                var section = new HotspotSectionInfo { TextItems = texts.ToList() };
                Sections.Add(section);
            }
        }

        public void DeleteSection()
        {
            if (SelectedSection == null)
                return;

            // Only removes the section from the list; the material itself changes only on Submit.
            Sections.Remove(SelectedSection);
        }

        /// <summary>
        /// Submit is enabled only once at least one text label exists.
        /// </summary>
        public bool CanSubmit => Items.Count > 0;

        /// <summary>
        /// Any failure, including a missing picture reported as a ValidateException, is logged and
        /// shown as a toast, and the window stays open. On success the dialog closes with a true
        /// result.
        /// </summary>
        public void Submit()
        {
            try
            {
                if (Thumb is null)
                    throw new ValidateException("未选择标签图片。");

                // The name is taken from the file name without its extension, so
                // "floors/level1.png" becomes "level1".
                Material.Name = Path.GetFileNameWithoutExtension(Material.File);
                Material.TextCollection = Items.Select(dd => dd.Material).ToList();
                Material.Sections = Sections.ToList();
                dataAccessor.Upsert(Material);

                TryClose(true);
            }
            catch (Exception e)
            {
                logger.Error(e);
                windowAccessor.Toast(e.Message);
            }
        }

        /// <summary>
        /// Reads the picture from the import folder, logging only at debug level when it is missing
        /// so the rest still loads. It then activates a view model for every stored text entry and
        /// replaces the section list. Any exception, including one from a null Material, is logged
        /// and skips the remaining steps.
        /// </summary>
        private void TryLoad()
        {
            try
            {
                var file = Path.Combine(Bag.ImportFolder, Material.File);
                if (File.Exists(file))
                {
                    Thumb = ImageHelper.FromPath(file);
                }
                else
                {
                    logger.Debug("图片素材文件不存在：file = {0}", file);
                }

                var text = Material.TextCollection.Select(dd => dd.ToViewModel(lifetimeScope) as TextMaterialViewModel);
                this.ActivateAll(text);

                Sections.Clear();
                var sections = Material.Sections.Select(dd => dd);
                Sections.AddRange(sections);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        protected override void OnActivate()
        {
            // Loads the material's picture, labels and sections each time the screen is activated.
            TryLoad();
            base.OnActivate();
        }

        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        private readonly ILifetimeScope lifetimeScope;
        private readonly WindowAccessor windowAccessor;
        private readonly DataAccessor dataAccessor;
        private HotspotMaterialInfo _Material;
        private TextMaterialViewModel _SelectedMaterial;
        private BitmapImage _Thumb;
        private HotspotSectionInfo _SelectedSection;
    }
}
