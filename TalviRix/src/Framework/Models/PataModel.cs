/*
 * Carries the same message-locator fields as PataData, wrapped in a List under Property1. The only
 * type difference is that message_locator_unique_id is a signed long, so values above
 * long.MaxValue cannot be held.
 */
using System.Collections.Generic;

namespace TalviRix.Framework.Models
{
    public class Rootobject
    {
        public List<Class1> Property1 { get; set; }
    }

    public class Class1
    {
        public string message_locator_conv_id { get; set; }
        public int message_locator_conv_type { get; set; }
        public bool message_locator_is_revoked { get; set; }
        public bool message_locator_is_self { get; set; }
        public int message_locator_rand { get; set; }
        public int message_locator_seq { get; set; }
        public int message_locator_time { get; set; }
        public long message_locator_unique_id { get; set; }
    }
}
