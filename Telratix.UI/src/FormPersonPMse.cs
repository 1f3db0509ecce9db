namespace Telratix.UI
{
    /// <summary>
    /// Change-password window opened from the title-bar menu of DewWindow. The library holds no
    /// account service, so it is a plain window carrying the title only.
    /// </summary>
    public class FormPersonPMse : DewWindow
    {
        public FormPersonPMse()
        {
            Title = "修改密码";
            Width = 360;
            Height = 240;
        }
    }
}
