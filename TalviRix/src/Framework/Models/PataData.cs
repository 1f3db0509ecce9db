/*
 * Property bags for message-locator fields, where PataDataRoot wraps an array of PataData entries.
 */
namespace TalviRix.Framework.Models
{
    public class PataData
    {
        public string message_locator_conv_id { get; set; }
        public int message_locator_conv_type { get; set; }
        public bool message_locator_is_revoked { get; set; }
        public bool message_locator_is_self { get; set; }
        public int message_locator_rand { get; set; }
        public int message_locator_seq { get; set; }
        public int message_locator_time { get; set; }
        /// <summary>
        /// Unsigned 64-bit here, whereas the matching Class1 field is a signed long.
        /// </summary>
        public ulong message_locator_unique_id { get; set; }
    }

    public class PataDataRoot
    {
        public PataData[] PataData { get; set; }
    }
}
