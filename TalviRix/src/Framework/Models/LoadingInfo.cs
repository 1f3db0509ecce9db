namespace TalviRix.Framework.Models
{
    /// <summary>
    /// Holds the app-wide loading flag for binding.
    /// </summary>
    public class LoadingInfo : NotifyBase
    {
        public bool ShowLoading
        {
            get
            {
                return showLoading;
            }
            set
            {
                showLoading = value;
                // Raises the notice even when the value does not change.
                this.NotifyPropertyChanged("ShowLoading");
            }
        }

        private bool showLoading = false;
    }
}
