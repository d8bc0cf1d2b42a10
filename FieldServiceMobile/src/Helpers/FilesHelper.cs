/*
 * Reads a stream through to its end into a byte array.
 */
namespace FieldServiceMobile.Helpers
{
    using FieldServiceMobile.Models;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using System.IO;
    using Xamarin.Forms;

    public class FilesHelper
    {
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Copies from the stream's current position onward; input is not disposed here, so
                // the caller keeps ownership of it.
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
