/*
 * Reads the file service's upload address from a configuration section; the attribute is required,
 * so loading a section without FileUploadUrl fails.
 */
using System.Configuration;

namespace RenraVia.Logic.FileUpload
{
    /// <summary>
    /// The FileServiceClientConfiguration section of App.config.
    /// </summary>
    public class FileServiceClientConfiguration : ConfigurationSection, IFileServiceClientConfiguration
    {
        [ConfigurationProperty("FileUploadUrl", IsRequired = true)]
        public string FileUploadUrl
        {
            get { return (string)this["FileUploadUrl"]; }
        }
    }
}
