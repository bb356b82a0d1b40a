/*
 * Deserialization target for a successful upload, holding the file identifier, path and byte size.
 */
using Newtonsoft.Json;
using System;

namespace RenraVia.Logic.FileUpload
{
    internal class FileUploadSuccessResponse
    {
        /// <summary>
        /// Write-only alias: a response that uses the key "fajlId" still fills FajlAzonosito.
        /// </summary>
        [JsonProperty("fajlId")]
        private Guid FajlAzonositoV3 { set => this.FajlAzonosito = value; }

        [JsonProperty("fajlAzonosito")]
        public Guid FajlAzonosito { get; set; }

        [JsonProperty("utvonal")]
        public string Utvonal { get; set; }

        [JsonProperty("fajlMeretByteLength")]
        public int FajlMeretByteLength { get; set; }
    }
}
