// Stand-in for Caliburn.Micro 3.x: opens a view model in a window. The class itself names no WPF
// type, so it can be built (and derived from) where WPF is absent; showing a window needs WPF.
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Locates the model's view by name (X.YViewModel -> X.YView), wraps it in a window when it is
    /// not one, binds it, activates the model, and closes and deactivates the two together. The
    /// settings set window properties by name.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return WindowConductor.ShowDialog(rootModel, context, settings);
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            WindowConductor.Show(rootModel, context, settings);
        }
    }
}
