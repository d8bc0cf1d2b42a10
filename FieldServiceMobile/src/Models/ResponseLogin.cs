/*
 * Holds a single message string from a login reply, named in lower case.
 */
namespace FieldServiceMobile.Models
{
    public class ResponseLogin
    {
        public string message { get; set; }
    }
}
