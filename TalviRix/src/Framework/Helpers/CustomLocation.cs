/*
 * Two-valued side choice, where each value's Description attribute holds its display text.
 */
using System.ComponentModel;

namespace TalviRix.Framework.Helpers
{
    public enum CustomLocation
    {
        [Description("左")]
        Left = 0,

        [Description("右")]
        Right = 1,
    }
}
