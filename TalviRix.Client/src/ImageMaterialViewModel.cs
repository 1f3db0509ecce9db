/*
 * Presents an image-file material. A small thumbnail is loaded by LoadInfo, the full-size image is
 * loaded only when the view model is activated, and both are dropped when it is closed. Both loads
 * go through ImageHelper.FromPath with ImageType.Thumb or ImageType.Full. Failures are logged
 * rather than thrown, so the image ends up null or keeps its previous value. Clones are fresh
 * instances resolved from the Autofac lifetime scope.
 */
using System.Windows.Media;
using TalviRix.Client.Models;
using ELab.Widgets;
using Autofac;
using System;
using NLog;


namespace TalviRix.Client
{
    [ForModel(typeof(ImageMaterialInfo))]
    public class ImageMaterialViewModel : MaterialViewModel<ImageMaterialInfo>
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        private readonly ILifetimeScope lifetimeScope;

        public ImageMaterialViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }


        private ImageSource thumb;
        public override ImageSource Thumb
        {
            get { return thumb; }
            set
            {
                // Assigning the same image again raises no change notification.
                if (Equals(thumb, value)) return;
                thumb = value;
                this.OnPropertyChanged(_ => Thumb);
            }
        }

        private ImageSource imageSource;
        public ImageSource ImageSource
        {
            get { return imageSource; }
            private set
            {
                if (Equals(imageSource, value)) return;
                imageSource = value;
                this.OnPropertyChanged(_ => ImageSource);
            }
        }


        private ImageSource LoadThumb()
        {
            ImageSource imageSource = null;
            try
            {
                // A null or empty file path yields a null thumbnail without calling ImageHelper;
                // an exception also ends in null after it is logged.
                if (!String.IsNullOrEmpty(Material.File))
                {
                    imageSource = ImageHelper.FromPath(Material.File, ImageType.Thumb);
                }
            }
            catch (Exception ex)
            {
                logger.Error("LoadThumb图片处理出错" + ex);
            }
            return imageSource;
        }

        protected override MaterialViewModel CloneProtected()
        {
            // Resolves a new instance from the scope; this override copies nothing from the
            // current instance.
            return lifetimeScope.Resolve<ImageMaterialViewModel>();
        }

        public override string Key
        {
            get { return Material.File; }
        }

        public override void LoadInfo()
        {
            Thumb = LoadThumb();
        }

        private void TryLoad()
        {
            try
            {
                var file = Material.File;
                // When the file is missing, ImageSource keeps its previous value and only a debug
                // message is logged.
                if (System.IO.File.Exists(file))
                {
                    ImageSource = ImageHelper.FromPath(file, ImageType.Full);
                }
                else
                {
                    logger.Debug("图片素材文件不存在：file = {0}", file);
                }
            }
            catch (Exception e)
            {
                logger.Error("TryLoad" + e);
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // The full image is reloaded on every activation, after the base activation has run.
            TryLoad();
        }

        protected override void OnDeactivate(bool close)
        {
            // Only a real close releases both images; a plain deactivation keeps them in memory.
            if (close)
            {
                Thumb = null;
                ImageSource = null;
            }
            base.OnDeactivate(close);
        }

        public override bool CanDeleteMaterialResource => true;
    }
}
