/*
 * Uploads one file to the file service's temporary storage as a multipart POST and maps the HTTP
 * outcome to a FileUploadResponse. The constructor fixes the base address and the token used for
 * the header. Ideiglenes builds the form, sends it through the base class's Post, and reads the
 * JSON body only when the status is 2xx and the body is not empty.
 */
using Newtonsoft.Json;
using RenraVia.Logic.Client;
using System.Collections.Generic;

namespace RenraVia.Logic.FileUpload
{
    /// <summary>
    /// Client of the file service at FileUploadUrl.
    /// </summary>
    internal class FileServiceHelper : RestSharpClientBase, IFileServiceHelper
    {
        private readonly string token;

        public FileServiceHelper(IFileServiceClientConfiguration configuration, string token)
        {
            this.BaseUrl = configuration.FileUploadUrl;
            this.token = token;
        }

        /// <summary>
        /// Stores the file as multipart form data under the folder path, as a temporary file.
        /// </summary>
        public FileUploadResponse Ideiglenes(IFileUploadRequest fileUploadRequest)
        {
            // RestSharp adds the boundary of the body to the multipart Content-Type header.
            Dictionary<string, string> headers = token.GetAuthorizationHeaderWithMultipartForm();
            List<File> fileList = new List<File>
            {
                new File
                {
                    Name = "file",
                    FileName = fileUploadRequest.FileName,
                    Content = fileUploadRequest.Content,
                    ContentType = fileUploadRequest.ContentType,
                }
            };
            // The address joins the Fajlok, Ideiglenes and Feltoltes segments with slashes, and
            // the target folder travels as the utvonal form field beside the file.
            IRestResult restResult = Post(
                $"{UrlConstants.Fajlok}/{UrlConstants.Ideiglenes}/{UrlConstants.Feltoltes}",
                headers: headers,
                parameters: new Dictionary<string, string> { { "utvonal", fileUploadRequest.Path } },
                fileList: fileList);

            int statusCode = (int)restResult.StatusCode;
            // A status outside 200–299 or an empty body both count as failure; the error text
            // prefers the transport's message over the status description.
            if (statusCode < 200 || statusCode > 299 || string.IsNullOrEmpty(restResult.Result))
            {
                // TryAgain is true only for status 0, which means no HTTP status came back at all.
                return new FileUploadResponse
                {
                    IsSuccess = false,
                    Error = restResult.ErrorMessage ?? restResult.StatusDescription,
                    TryAgain = statusCode == 0,
                };
            }
            // On success the service's fields are copied into a new response with IsSuccess set to
            // true.
            FileUploadSuccessResponse success = JsonConvert.DeserializeObject<FileUploadSuccessResponse>(restResult.Result);
            return new FileUploadResponse
            {
                IsSuccess = true,
                FajlAzonosito = success.FajlAzonosito,
                Utvonal = success.Utvonal,
                FajlMeretByteLength = success.FajlMeretByteLength,
            };
        }
    }
}
