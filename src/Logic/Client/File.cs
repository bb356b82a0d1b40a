/*
 * Holds one file's bytes, its part name, file name and content type, for adding to a request's
 * multipart body.
 */
namespace RenraVia.Logic.Client
{
    public class File
    {
        public string Name { get; set; }

        public string FileName { get; set; }

        public byte[] Content { get; set; }

        public string ContentType { get; set; }
    }
}
