using System;

namespace ELab.Widgets
{
    /// <summary>
    /// Thrown when what the user entered does not pass a check; the message is shown to the user.
    /// </summary>
    public class ValidateException : Exception
    {
        public ValidateException(string message) : base(message)
        {
        }
    }
}
