using System.ComponentModel;
using System.Runtime.CompilerServices;
using DynamicData.Operators;

namespace TheRx
{
    /// <summary>
    /// The page a paged list asks for; Update takes back the page and size the list settled on.
    /// </summary>
    public class PageParameterData : INotifyPropertyChanged
    {
        private int currentPage;
        private int pageSize;

        /// <summary>
        /// Fields are set directly, so the initial values raise no PropertyChanged.
        /// </summary>
        public PageParameterData(int currentPage, int pageSize)
        {
            this.currentPage = currentPage;
            this.pageSize = pageSize;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int CurrentPage
        {
            get => currentPage;
            set => Set(ref currentPage, value);
        }

        public int PageSize
        {
            get => pageSize;
            set => Set(ref pageSize, value);
        }

        /// <summary>
        /// CurrentPage is raised before PageSize is updated, so a CurrentPage listener still sees
        /// the old PageSize.
        /// </summary>
        public void Update(IPageResponse response)
        {
            CurrentPage = response.Page;
            PageSize = response.PageSize;
        }

        /// <summary>
        /// Equal values raise nothing. The name comes from the calling property, e.g.
        /// "CurrentPage".
        /// </summary>
        private void Set(ref int field, int value, [CallerMemberName] string name = null)
        {
            if (field == value)
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
