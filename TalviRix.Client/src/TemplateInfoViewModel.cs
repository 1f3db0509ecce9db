/*
 * Wraps a TemplateInfo for display, exposing its name, whether it belongs to a meeting, an outline
 * thumbnail and an editable background file path. Replacing Template raises change notices for
 * every derived property, and ReloadThumb lets callers refresh the thumbnail and name after the
 * template is edited in place.
 */
using Caliburn.Micro;
using TalviRix.Client.Models;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace TalviRix.Client
{
    public class TemplateInfoViewModel : PropertyChangedBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TemplateInfo template;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string backgroundPictureFile;
        public TemplateInfoViewModel(TemplateInfo template)
        {
            Template = template;
            // A null template is accepted: BackgroundPictureFile then starts null, and Template's
            // setter sees no change, so nothing is raised.
            BackgroundPictureFile = template?.BackgroundImage;
        }

        public TemplateInfo Template
        {
            get => template;
            set { if (object.Equals(template, value)) return; template = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name))); OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCustom))); OnPropertyChanged(new PropertyChangedEventArgs(nameof(Thumb))); OnPropertyChanged(new PropertyChangedEventArgs(nameof(Template))); }
        }

        public string Name => Template?.Name;

        /// <summary>
        /// True only when the template carries a non-empty MeetId; a null template gives false.
        /// </summary>
        public bool IsCustom => !string.IsNullOrEmpty(Template?.MeetId);

        /// <summary>
        /// Each read builds a new image from the current materials rather than caching one; reading
        /// it needs Template and its Materials to be set.
        /// </summary>
        public ImageSource Thumb => LoadThumb();

        public string BackgroundPictureFile
        {
            get => backgroundPictureFile;
            set { if (string.Equals(backgroundPictureFile, value, System.StringComparison.Ordinal)) return; backgroundPictureFile = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackgroundPictureFile))); }
        }

        private ImageSource LoadThumb()
        {
            var drawingImage = new DrawingImage();

            var drawingGroup = new DrawingGroup();
            // The transparent 1920x1080 rectangle pins the drawing's bounds to the full frame, so
            // outlines keep their position; without it the image would shrink to the materials'
            // bounding box.
            var rect = new GeometryDrawing
            {
                Brush = Brushes.Transparent,
                Geometry = new RectangleGeometry(new Rect(0, 0, 1920, 1080)),
            };
            drawingGroup.Children.Add(rect);

            var pen = new Pen
            {
                Brush = Brushes.Pink,
                Thickness = 2.5
            };
            foreach (var material in Template.Materials)
            {
                var geometry = new GeometryDrawing
                {
                    Pen = pen,
                    Geometry = new RectangleGeometry(new Rect(material.X, material.Y, material.Width, material.Height))
                };
                drawingGroup.Children.Add(geometry);
            }

            drawingImage.Drawing = drawingGroup;
            // Freezing makes the image read-only, which lets WPF use it across threads and skip
            // change tracking.
            drawingImage.Freeze();
            return drawingImage;
        }

        internal void ReloadThumb()
        {
            NotifyOfPropertyChange(nameof(Thumb));
            NotifyOfPropertyChange(nameof(Name));
        }
    }
}
