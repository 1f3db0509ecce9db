/*
 * Plays an audio-file material through a MediaElement owned by the view model, with a shell
 * thumbnail of the file as its picture. Activation reloads the thumbnail and any deactivation
 * clears it, but only closing stops playback. Play and Stop implement IPlayableMaterial.
 */
using System.Windows.Controls;
using System.Windows.Media;
using ELab.Widgets;
using Autofac;
using System;
using NLog;
using Caliburn.Micro;
using TalviRix.Client.Models;

namespace TalviRix.Client
{
    [ForModel(typeof(Mp3MaterialInfo))]
    public class MusicMP3MaterialViewModel : MaterialViewModel<Mp3MaterialInfo>, IPlayableMaterial
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        private readonly ILifetimeScope lifetimeScope;

        public MusicMP3MaterialViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }

        /// <summary>
        /// Manual LoadedBehavior means the media starts only through the explicit Play call, not
        /// when the element is loaded.
        /// </summary>
        public MediaElement Player { get; } = new MediaElement()
        {
            LoadedBehavior = MediaState.Manual
        };

       


        public override string Key
        {
            get { return Material.File; }
        }

        private ImageSource thumb;
        public override ImageSource Thumb
        {
            get { return thumb; }
            set
            {
                if (Equals(thumb, value)) return;
                thumb = value;
                this.OnPropertyChanged(_ => Thumb);
            }
        }

        private bool haveVideo;
        public bool HaveVideo
        {
            get { return haveVideo; }
            set
            {
                if (haveVideo == value) return;
                haveVideo = value;
                this.OnPropertyChanged(_ => HaveVideo);
            }
        }



        private ImageSource LoadThumb()
        {
            try
            {
                // Material?.File tolerates a missing material. Any exception from the shell helper
                // is logged as a warning and yields a null thumbnail.
                return WinShellHelper.GetThumbnailByPath(Material?.File);
            }
            catch (Exception e)
            {
                logger.Warn(e);
                return null;
            }
        }

        protected override MaterialViewModel CloneProtected()
        {
            // Returns a fresh instance from the scope; no player state or thumbnail is copied.
            return lifetimeScope.Resolve<MusicMP3MaterialViewModel>();
        }

        public override bool CanDeleteMaterialResource => true;

        public override void LoadInfo()
        {
            Thumb = LoadThumb();
        }

        public void Play()
        {
            try
            {
                // 使用了就播放
                Player.Source = new Uri(Material.File); // 由音频材料反出路径
                Player.Play();
                // HaveVideo is set only if nothing above threw. A null or relative path makes the
                // Uri constructor throw, which is logged and leaves HaveVideo unchanged.
                HaveVideo = true;
            }
            catch (Exception e)
            {
                logger.Warn(e, "音频素材播放异常。");
            }
        }

        public void Stop()
        {
            // Close releases the media source, so a later Play must assign Source again, which
            // Play always does.
            Player.Close();
            HaveVideo = false;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            LoadInfo();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // The thumbnail is cleared on every deactivation; LoadInfo in OnActivate restores it.
            Thumb = null;

            if (close)
            {
                Stop();
            }
        }
    }
}
