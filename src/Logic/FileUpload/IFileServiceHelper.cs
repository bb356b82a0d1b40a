/*
 * Declares the single Ideiglenes operation that turns an upload request into a response.
 */
namespace RenraVia.Logic.FileUpload
{
	public interface IFileServiceHelper
	{
		FileUploadResponse Ideiglenes(IFileUploadRequest fileUploadRequest);
	}
}
