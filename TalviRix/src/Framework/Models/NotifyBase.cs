/*
 * Base for bindable models: NotifyPropertyChanged raises PropertyChanged with the given name and
 * does nothing when no handler is attached.
 */
namespace TalviRix.Framework.Models
{
    public class NotifyBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name is passed through unchecked, so a misspelled name notifies a property that
        /// listeners do not match.
        /// </summary>
        protected void NotifyPropertyChanged(string strName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strName));
            }
        }
    }
}
