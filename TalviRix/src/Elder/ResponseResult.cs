using TalviRix.Framework.Exceptions;

namespace TalviRix.Elder
{
    /// <summary>
    /// The reply of the login calls: statusCode "0" is success, any other code is an error whose
    /// statusMessage is shown to the user.
    /// </summary>
    public class ResponseResult<T>
    {
        public string statusCode { get; set; }

        public string statusMessage { get; set; }

        public T data { get; set; }

        /// <exception cref="HttpResposeStatusException">statusCode is not "0".</exception>
        public void EnsureSuccessStatusCode()
        {
            if (statusCode != "0")
                throw new HttpResposeStatusException(statusCode, statusMessage);
        }
    }
}
