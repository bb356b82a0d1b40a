using RenraVia.Logic.Client;
using System;

namespace RenraVia.Logic.FileUpload
{
    /// <summary>
    /// The file service's answer to an upload; the file fields are set only on success.
    /// </summary>
    public class FileUploadResponse : IResponse
    {
        public bool IsSuccess { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// True when the service was not reached at all.
        /// </summary>
        public bool TryAgain { get; set; }

        public Guid FajlAzonosito { get; set; }

        public string Utvonal { get; set; }

        public int FajlMeretByteLength { get; set; }
    }
}
