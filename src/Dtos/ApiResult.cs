/*
 * Envelope around an API reply: status code, success flag, message, typed payload and error text.
 */
using System.Net;

namespace IxriNia.Dtos
{
    public class ApiResult<T>
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public T Data{ get; set; }
        public string Error { get; set; }
    }
}
