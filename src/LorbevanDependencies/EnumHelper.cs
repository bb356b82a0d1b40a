using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace RenraVia.LorbevanDependencies
{
    internal static class EnumHelper
    {
        /// <summary>
        /// Reads the register's enums from EnumDownloadEndpoint, a JSON object keyed by enum name.
        /// Throws when the enum or the item is missing.
        /// </summary>
        public static EnumValue GetLorbevanEnumId(string enumName, string itemName)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers.Add("Authorization", LorbevanLogic.UserToken.token_type + " " + LorbevanLogic.UserToken.access_token);
                client.Headers.Add("user-agent", LorbevanLogic.UserAgent);
                string json = client.DownloadString(LorbevanLogic.EnumDownloadEndpoint);
                Dictionary<string, List<EnumValue>> enums = JsonConvert.DeserializeObject<Dictionary<string, List<EnumValue>>>(json);
                return enums[enumName].First(e => e.Nev == itemName);
            }
        }
    }
}
