/*
 * Copies a RestSharp response into the project's own result types, so callers get content, status,
 * error details and raw bytes without handling RestSharp objects. The plain form keeps the body as
 * text, while the generic form keeps the deserialized object and hides the text property.
 */
using RestSharp;
using System;
using System.Net;

namespace RenraVia.Logic.Client
{
    internal class RestResult : IRestResult
    {
        public string Result { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public Exception Exception { get; set; }

        public string ErrorMessage { get; set; }

        public byte[] RawBytes { get; set; }

        /// <summary>
        /// Maps field by field; ErrorException and ErrorMessage are carried over into the result
        /// and are not thrown here.
        /// </summary>
        public static IRestResult Convert(IRestResponse restResponse) =>
            new RestResult
            {
                Result = restResponse.Content,
                StatusCode = restResponse.StatusCode,
                StatusDescription = restResponse.StatusDescription,
                Exception = restResponse.ErrorException,
                ErrorMessage = restResponse.ErrorMessage,
                RawBytes = restResponse.RawBytes,
            };
    }

    internal class RestResult<TResponse> : RestResult, IRestResult<TResponse>
    {
        /// <summary>
        /// Hides the base string Result. The generic Convert sets only this property, so the base
        /// Result stays null when the object is read through a plain RestResult reference.
        /// </summary>
        public new TResponse Result { get; set; }

        public new static IRestResult<TResponse> Convert(IRestResponse<TResponse> restResponse) =>
            new RestResult<TResponse>
            {
                Result = restResponse.Data,
                StatusCode = restResponse.StatusCode,
                StatusDescription = restResponse.StatusDescription,
                Exception = restResponse.ErrorException,
                ErrorMessage = restResponse.ErrorMessage,
                RawBytes = restResponse.RawBytes,
            };
    }
}
