/*
 * Builds header dictionaries for RestSharpClientBase calls: bearer authorization paired with a
 * multipart or JSON content type, or a form-urlencoded content type on its own.
 */
using System.Collections.Generic;

namespace RenraVia.Logic.FileUpload
{
    internal static class HeaderExtension
    {
        /// <summary>
        /// Called on the token itself; for example, "abc".GetAuthorizationHeaderWithMultipartForm()
        /// yields "Bearer abc", and a null token yields "Bearer " with nothing after it.
        /// </summary>
        public static Dictionary<string, string> GetAuthorizationHeaderWithMultipartForm(this string token)
        {
            return
                new Dictionary<string, string>
                {
                    { "Content-Type", "multipart/form-data" },
                    { "Authorization", $"Bearer { token }" },
                };
        }

        public static Dictionary<string, string> GetAuthorizationHeaderWithJson(this string token)
        {
            return
                new Dictionary<string, string>
                {
                    { "Content-Type", "application/json" },
                    { "Authorization", $"Bearer { token }" },
                };
        }

        /// <summary>
        /// Not an extension method, so it is called as HeaderExtension.GetFormUrlEncodedHeader().
        /// </summary>
        public static Dictionary<string, string> GetFormUrlEncodedHeader()
        {
            return
                new Dictionary<string, string>
                {
                    { "Content-Type", "application/x-www-form-urlencoded" },
                };
        }
    }
}
