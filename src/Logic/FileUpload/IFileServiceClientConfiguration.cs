/*
 * Exposes the configured file upload URL as a read-only string.
 */
namespace RenraVia.Logic.FileUpload
{
    public interface IFileServiceClientConfiguration
	{
		string FileUploadUrl { get; }
	}
}
