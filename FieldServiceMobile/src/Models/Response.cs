/*
 * The result of a server call: a success flag, a message and the untyped payload that callers
 * convert.
 */
namespace FieldServiceMobile.Models
{
    public class Response
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }
}
