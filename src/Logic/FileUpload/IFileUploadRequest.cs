/*
 * Describes an upload as a name, a path, raw content bytes and a content type.
 */
namespace RenraVia.Logic.FileUpload
{
    public interface IFileUploadRequest
    {
        string FileName { get; }
        string Path { get; }
        byte[] Content { get; }
        string ContentType { get; }
    }
}
