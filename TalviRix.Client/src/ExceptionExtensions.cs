using System;
using System.Collections.Generic;

namespace TalviRix.Client
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the exception and of each inner exception, one per line.
        /// </summary>
        public static string ToMessageLines(this Exception ex)
        {
            var lines = new List<string>();
            for (var current = ex; current != null; current = current.InnerException)
            {
                lines.Add(current.Message);
            }
            return string.Join(Environment.NewLine, lines);
        }
    }
}
