/*
 * Supplies the section editing dialog. Before activation the caller sets Hotspots, the text labels
 * to cover, and optionally Sections, whose existing texts prefill the rows. On activation every
 * hotspot becomes an editable SpotTextItem row. Submit closes the dialog with a true result so the
 * caller can read the rows back from Items.
 */
using Caliburn.Micro;
using TalviRix.Client.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace TalviRix.Client.Views
{
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class HotspotSectionEditViewModel : Screen, IWidgetScreen
    {
        public IEnumerable<HotspotSectionInfo> Sections
        {
            get => _Sections;
            set
            {
                if (Equals(Sections, value))
                    return;
                _Sections = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Sections)));
            }
        }

        public IEnumerable<TextMaterialInfo> Hotspots
        {
            get => _Hotspots;
            set
            {
                if (Equals(Hotspots, value))
                    return;
                _Hotspots = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Hotspots)));
            }
        }

        public BindableCollection<SpotTextItem> Items { get; } = new BindableCollection<SpotTextItem>();

        public void Submit()
        {
           TryClose(true);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // A left outer join: each hotspot yields one row per matching text item across all
            // sections, or a single row with empty text if none match. With hotspots A and B and
            // one section holding "Exit" for A, the rows are (A, "Exit") and (B, ""). If two
            // sections both held text for A, A would get two rows.
            var items = from hh in Hotspots
                        join ss in Sections.SelectMany(dd => dd.TextItems) on hh.Id equals ss.HotspotId into temp
                        from tt in temp.DefaultIfEmpty()
                        select new SpotTextItem
                        {
                            SpotId = hh.Id,
                            Name = hh.Name,
                            Text = tt == null ? "" : tt.Text
                        };

            Items.AddRange(items);
        }

        /// <summary>
        /// Both sources default to empty arrays, so the join yields no rows instead of failing when
        /// the caller never sets them.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
        private IEnumerable<HotspotSectionInfo> _Sections = new HotspotSectionInfo[0];
        private IEnumerable<TextMaterialInfo> _Hotspots = new TextMaterialInfo[0];
    }

    /// <summary>
    /// One editable row holding the hotspot's id and name and the text for this section. Its
    /// setters compare ordinally and notify only on a real change.
    /// </summary>
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class SpotTextItem : PropertyChangedBase
    {

        public Guid SpotId
        {
            get => _SpotId;
            set
            {
                if (_SpotId == value)
                    return;
                _SpotId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SpotId)));
            }
        }

        public string Name
        {
            get => _Name;
            set
            {
                if (string.Equals(_Name, value, StringComparison.Ordinal))
                    return;
                _Name = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public string Text
        {
            get => _Text;
            set
            {
                if (string.Equals(_Text, value, StringComparison.Ordinal))
                    return;
                _Text = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
            }
        }

        private Guid _SpotId;
        private string _Name;
        private string _Text;
    }
}
