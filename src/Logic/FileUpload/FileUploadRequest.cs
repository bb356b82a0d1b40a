/*
 * Holds the name, bytes, content type and target folder of one file to upload. They are set once
 * in the constructor, in the order name, content, type, path.
 */
namespace RenraVia.Logic.FileUpload
{
    internal class FileUploadRequest : IFileUploadRequest
    {
        public FileUploadRequest(string fileName, byte[] content, string contentType, string path)
        {
            this.FileName = fileName;
            this.Content = content;
            this.ContentType = contentType;
            this.Path = path;
        }

        public string FileName { get; }

        public string Path { get; }

        public byte[] Content { get; }

        public string ContentType { get; }
    }
}
