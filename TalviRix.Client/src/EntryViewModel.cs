/*
 * Holds the state of a text-entry window: a text, a description and a multi-line flag, each
 * raising a change notice only when the value actually changes. Submit asks a caller-supplied
 * delegate whether to go on, and closes the screen only when that delegate answers true.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using ELab.Widgets;
using TalviRix.Client.Accessors;
using ManageLiteAV;
using NLog;
using Screen = Caliburn.Micro.Screen;

namespace TalviRix.Client
{
    public class EntryViewModel : Screen, IWidgetScreen
    {
        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                // Ordinal comparison treats a change of case alone, such as "a" to "A", as new
                // text and raises a notice.
                if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                _text = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
            }
        }

        private string _desc;

        public string Desc
        {
            get => _desc;
            set
            {
                if (string.Equals(_desc, value, StringComparison.Ordinal)) return;
                _desc = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Desc)));
            }
        }

        private bool _isMultiLine;

        public bool IsMultiLine
        {
            get => _isMultiLine;
            set
            {
                if (_isMultiLine == value) return;
                _isMultiLine = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMultiLine)));
            }
        }

        /// <summary>
        /// Supplied by whoever opens the screen. Its answer decides whether Submit closes the
        /// window.
        /// </summary>
        private Func<Task<bool>> _submitContinue;

        public Func<Task<bool>> SubmitContinue
        {
            get => _submitContinue;
            set
            {
                // Delegate equality means the same method on the same target, so assigning an
                // equal delegate again raises no notice.
                if (Equals(SubmitContinue, value)) return;
                _submitContinue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubmitContinue)));
            }
        }

        public async Task Submit()
        {
            // When the delegate returns false, the window stays open so the user can change the
            // input and submit again.
            if (!await SubmitContinue?.Invoke()) return;
            TryClose();
        }
    }
}
