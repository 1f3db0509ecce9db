/*
 * Wraps a TextMaterialInfo as an on-screen text label whose font size, font family and colour read
 * and write the wrapped Material directly instead of keeping their own copies. A left
 * double-click, or a direct call to EditMaterialAsync, opens a font dialog prefilled from those
 * values. Confirming the dialog copies its text, size, family and colour back through the
 * properties and saves the material with DataAccessor.
 */
using Autofac;
using TalviRix.Client.Models;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using ELab.Widgets;

namespace TalviRix.Client.Views
{
    [ForModel(typeof(TextMaterialInfo))]
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class TextMaterialViewModel : MaterialViewModel<TextMaterialInfo>
    {
        public TextMaterialViewModel(ILifetimeScope lifetimeScope, DataAccessor dataAccessor)
        {
            this.lifetimeScope = lifetimeScope;
            this.dataAccessor = dataAccessor;
        }

        public override bool CanDeleteMaterialResource => true;
        public override bool CanEditMaterial => true;

        public override ImageSource Thumb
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

        public double FontSize
        {
            get => Material.FontSize;
            set
            {
                if (FontSize == value)
                    return;
                Material.FontSize = value;
                NotifyOfPropertyChange();
            }
        }

        public string FontFamily
        {
            get => Material.FontFamily;
            set
            {
                if (string.Equals(FontFamily, value, StringComparison.Ordinal))
                    return;
                Material.FontFamily = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Only the red, green and blue bytes are stored, so any alpha in an assigned brush is
        /// lost. The getter always returns a new opaque brush built from the material's bytes.
        /// </summary>
        public SolidColorBrush Foreground
        {
            get => new SolidColorBrush(Color.FromRgb(Material.R, Material.G, Material.B));
            set
            {
                if (Equals(Foreground, value))
                    return;
                Material.R = value.Color.R;
                Material.G = value.Color.G;
                Material.B = value.Color.B;
                NotifyOfPropertyChange();
            }
        }

        public void MaterialMouseDoubleClick(MouseButtonEventArgs args)
        {
            // Only the left button opens the editor; marking the event handled stops it from
            // bubbling to parent elements.
            if (args.ChangedButton != MouseButton.Left)
                return;

            args.Handled = true;
            EditMaterialAsync();
        }

        public override Task EditMaterialAsync()
        {
            var vm = lifetimeScope.Resolve<TextFontViewModel>();
            vm.DisplayName = "文本素材";
            // The label's display name serves as the text to edit, alongside the current size,
            // family and colour bytes.
            vm.QuickSet(DisplayName, FontSize, FontFamily, Material.R, Material.G, Material.B);

            // Runs when the dialog is confirmed. Setting the properties raises their change
            // notifications and updates Material before Upsert saves it, and returning true
            // reports success.
            vm.SubmitContinue = () => 
            {
                DisplayName = vm.Text;
                FontSize = vm.Size;
                FontFamily = vm.Family;
                Foreground = new SolidColorBrush(Color.FromRgb(vm.Color.R, vm.Color.G, vm.Color.B));

                dataAccessor.Upsert(Material);

                return Task.FromResult(true);
            };

            lifetimeScope.Resolve<WindowAccessor>().ShowDialog(vm);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Left empty: this label type loads no extra information.
        /// </summary>
        public override void LoadInfo()
        {
        }

        /// <summary>
        /// Returns a newly resolved instance; no values from this one are copied to it here.
        /// </summary>
        protected override MaterialViewModel CloneProtected()
        {
            return lifetimeScope.Resolve<TextMaterialViewModel>();
        }

        private readonly ILifetimeScope lifetimeScope;
        private readonly DataAccessor dataAccessor;
        private ImageSource _Thumb;
    }
}
