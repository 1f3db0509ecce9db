using System.ComponentModel;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// Change notifications of view-model properties, made once and raised by name.
    /// </summary>
    public static class ViewModel
    {
        /// <summary>
        /// Each field name becomes the property name through nameof, so CanDeleteMaterial raises
        /// "CanDeleteMaterial". A field must keep the exact name of the property it notifies, and
        /// one instance serves every view model with a property of that name.
        /// </summary>
        public static readonly PropertyChangedEventArgs CanDeleteMaterial = new PropertyChangedEventArgs(nameof(CanDeleteMaterial));
        public static readonly PropertyChangedEventArgs ConfirmRetrievePwd = new PropertyChangedEventArgs(nameof(ConfirmRetrievePwd));
        public static readonly PropertyChangedEventArgs DefaultBackgroundImage = new PropertyChangedEventArgs(nameof(DefaultBackgroundImage));
        public static readonly PropertyChangedEventArgs ParentView = new PropertyChangedEventArgs(nameof(ParentView));
        public static readonly PropertyChangedEventArgs RetrieveErrorMessage = new PropertyChangedEventArgs(nameof(RetrieveErrorMessage));
        public static readonly PropertyChangedEventArgs RetrieveSmsCode = new PropertyChangedEventArgs(nameof(RetrieveSmsCode));
        public static readonly PropertyChangedEventArgs RetrieveUserPhone = new PropertyChangedEventArgs(nameof(RetrieveUserPhone));
        public static readonly PropertyChangedEventArgs RetrieveUserPwd = new PropertyChangedEventArgs(nameof(RetrieveUserPwd));
        public static readonly PropertyChangedEventArgs SavedTemplate = new PropertyChangedEventArgs(nameof(SavedTemplate));
        public static readonly PropertyChangedEventArgs SelectedMaterial = new PropertyChangedEventArgs(nameof(SelectedMaterial));
    }
}
