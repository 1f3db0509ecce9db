/*
 * Exception that carries a status code string from the caller alongside the message it passes to
 * the base Exception.
 */
using System;

namespace TalviRix.Framework.Exceptions 
{
    public class HttpResposeStatusException : Exception
    {
        public HttpResposeStatusException(string code, string message) : base(message)
        {
            this.StatusCode = code;
        }

        public string StatusCode { get; set; }
    }
}
