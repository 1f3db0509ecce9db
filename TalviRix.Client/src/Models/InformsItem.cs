/*
 * Notification entry whose kind is fixed to System and whose text is set freely.
 */
using TalviRix.Client.Resources;

namespace TalviRix.Client.Models
{
    public class InformsItem
    {
        /// <summary>
        /// Get-only with an initializer, so every instance reports System.
        /// </summary>
        public InformsKind Kind { get; } = InformsKind.System;

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }
    }
}
