namespace Telratix.UI.Dialog
{
    /// <summary>
    /// The answer a dialog window closes with.
    /// </summary>
    public enum CustomResult
    {
        CANCEL,
        OK
    }
}
