/*
 * View models that wrap a material record for display. The base class exposes the record's name,
 * position and size as bindable properties that read and write the record directly, and it raises
 * change notifications. The generic layer gives subclasses typed access to the record. The video
 * subclass loads a shell thumbnail each time it is activated and plays the file through a
 * MediaElement that is created on first play. It clears the thumbnail on deactivation and releases
 * the player only when the screen is closed. Cloning pairs a fresh subclass instance with a copy
 * of the record.
 */
using Autofac;
using TalviRix.Client.Models;
using ELab.Widgets;
using NLog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TalviRix.Client
{
    [ForModel(typeof(VideoMaterialInfo))]
    public class VideoMaterialViewModel : MaterialViewModel<VideoMaterialInfo>, IPlayableMaterial
    {
        /// <summary>
        /// The scope is kept so that CloneProtected can resolve a new, separate instance from the
        /// container.
        /// </summary>
        public VideoMaterialViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }

        private readonly ILifetimeScope lifetimeScope;

        /// <summary>
        /// The file path replaces the base Id key, so two view models for the same file have equal
        /// keys.
        /// </summary>
        public override string Key => Material.File;

        public override ImageSource Thumb
        {
            get => thumb;
            set
            {
                if (Equals(thumb, value))
                    return;
                thumb = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Thumb)));
            }
        }

        public MediaElement Player
        {
            get => player;
            private set
            {
                if (Equals(player, value))
                    return;
                player = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Player)));
            }
        }

        public bool HaveVideo
        {
            get => haveVideo;
            set
            {
                if (haveVideo == value)
                    return;
                haveVideo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HaveVideo)));
            }
        }

        /// <summary>
        /// Any exception from the shell lookup is logged as a warning and turned into null, so
        /// activation goes on with no thumbnail instead of failing; a missing Material passes a
        /// null path.
        /// </summary>
        private ImageSource LoadThumb()
        {
            try
            {
                return WinShellHelper.GetThumbnailByPath(Material?.File);
            }
            catch (Exception e)
            {
                logger.Warn(e);
                return null;
            }
        }

        /// <summary>
        /// Returns an instance with no material; Clone in the base class then gives it a copy of
        /// this one's record.
        /// </summary>
        protected override MaterialViewModel CloneProtected()
        {
            return lifetimeScope.Resolve<VideoMaterialViewModel>();
        }

        public override bool CanDeleteMaterialResource => true;
        public void Play()
        {
            // A null or empty path returns at once, and HaveVideo keeps its current value.
            if (String.IsNullOrEmpty(Material.File))
                return;
            try
            {
                // The element is built once and reused on later plays; with Manual behaviour,
                // playback starts only through the explicit Play call below.
                if (Player == null)
                {
                    // 先显示视频画面
                    Player = new MediaElement() { LoadedBehavior = MediaState.Manual };
                }
                // 加载视频后再开始解码
                Player.Source = new Uri(Material.File);
                Player.Play();
                // This is reached only if Play did not throw; on an exception the warning is
                // logged and HaveVideo is left as it was.
                HaveVideo = true;
            }
            catch (Exception e)
            {
                logger.Warn(e, "视频素材播放异常。");
            }
        }

        /// <summary>
        /// Keeps the MediaElement so that the next Play can reuse it; CloseVideo is the path that
        /// discards it.
        /// </summary>
        public void Stop()
        {
            Player?.Close();
            HaveVideo = false;
        }
        public void CloseVideo()
        {
            if (Player != null)
            {
                Player.Close();
                Player.Source = null;
                Player = null;
            }
            HaveVideo = false;
        }

        public override void LoadInfo()
        {
            Thumb = LoadThumb();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            LoadInfo();
        }
        /// <summary>
        /// The thumbnail is dropped on every deactivation and rebuilt by OnActivate through
        /// LoadInfo; the player is torn down only when close is true.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            Trace.TraceInformation(nameof(VideoMaterialViewModel) + ".OnDeactivate()");
            Thumb = null;
            if (close)
            {
                CloseVideo();
            }
        }

        private ImageSource thumb;
        private MediaElement player;
        private bool haveVideo;

        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
    }

    public abstract class MaterialViewModel<T> : MaterialViewModel
        where T : MaterialInfo
    {
        protected MaterialViewModel()
        {
        }

        /// <summary>
        /// The getter casts the base value, so a record of another MaterialInfo type throws
        /// InvalidCastException here.
        /// </summary>
        public new T Material
        {
            get => (T)base.Material;
            set
            {
                if (Equals(Material, value))
                    return;
                base.Material = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Material)));
            }
        }
    }

    public abstract class MaterialViewModel : Caliburn.Micro.Screen, ICloneable
    {
        protected MaterialViewModel()
        {
        }
        public abstract bool CanDeleteMaterialResource { get; }
        public abstract ImageSource Thumb { get; set; }
        public virtual bool CanEditMaterial { get; } = false;
        public virtual bool ShowThumb { get; } = true;
        protected abstract MaterialViewModel CloneProtected();
        public abstract void LoadInfo();
        /// <summary>
        /// Opens the material's editor; a material that has none (CanEditMaterial false) does nothing.
        /// </summary>
        public virtual System.Threading.Tasks.Task EditMaterialAsync() => System.Threading.Tasks.Task.CompletedTask;
        /// <summary>
        /// Every listed property reads from the record, so replacing the record notifies each of
        /// them as well as Material.
        /// </summary>
        public MaterialInfo Material
        {
            get => material;
            set
            {
                if (Equals(material, value))
                    return;
                material = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OrderIndex)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Key)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayName)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Width)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Height)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Left)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Top)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Material)));
            }
        }

        /// <summary>
        /// int.MinValue marks an unset index; assigning int.MinValue again brings back the
        /// name-based fallback.
        /// </summary>
        private int _OrderIndex = int.MinValue;

        public virtual int OrderIndex
        {
            // For an unset index, the hash of Name is used, with null treated as empty. This gives
            // an arbitrary order among unassigned items, not an alphabetical one.
            get => _OrderIndex > int.MinValue ? _OrderIndex : (Material.Name ?? string.Empty).GetHashCode();
            set
            {
                if (_OrderIndex == value)
                    return;
                Set(ref _OrderIndex, value);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OrderIndex)));
            }
        }

        public virtual string Key => Material.Id.ToString();

        /// <summary>
        /// The name is stored on the record itself, so renaming changes the record that Clone
        /// copies.
        /// </summary>
        public override string DisplayName { get => Material.Name; set { Material.Name = value; NotifyOfPropertyChange(); } }

        /// <summary>
        /// Width, Height, Left and Top have no fields of their own; Left and Top map to the
        /// record's X and Y, and each setter skips the write and notification when the value is
        /// unchanged.
        /// </summary>
        public double Width
        {
            get => Material.Width;
            set
            {
                if (Width == value)
                    return;
                Material.Width = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Width)));
            }
        }

        public double Height
        {
            get => Material.Height;
            set
            {
                if (Height == value)
                    return;
                Material.Height = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Height)));
            }
        }

        public double Left
        {
            get => Material.X;
            set
            {
                if (Left == value)
                    return;
                Material.X = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Left)));
            }
        }

        public double Top
        {
            get => Material.Y;
            set
            {
                if (Top == value)
                    return;
                Material.Y = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Top)));
            }
        }

        /// <summary>
        /// The subclass supplies the instance and the record supplies its own copy. If the record's
        /// Clone returns something that is not a MaterialInfo, the clone ends up with a null
        /// Material.
        /// </summary>
        public object Clone()
        {
            var item = CloneProtected();
            item.Material = Material.Clone() as MaterialInfo;
            return item;
        }

        private MaterialInfo material;
    }
}
