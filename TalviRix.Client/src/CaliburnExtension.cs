namespace TalviRix.Client
{
    public static class CaliburnExtension
    {
        /// <summary>
        /// Caliburn settings made before the container is built. The views need no convention beyond
        /// Caliburn's own: x:Name binds lists (DiagramListBox is a ListBox), buttons (ImageButton is a
        /// Button), text and content, and views are found by name and context. So nothing is changed.
        /// </summary>
        public static void Config()
        {
        }
    }
}
