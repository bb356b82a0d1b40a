// Stand-in for the RestSharp.Newtonsoft.Json package (not served by the package registry):
// RestSharp 106's JSON serializer interface on top of Json.NET, with only what RestSharpClientBase uses.
using Newtonsoft.Json;
using RestSharp.Serializers;

namespace RestSharp.Newtonsoft.Json
{
    public class NewtonsoftJsonSerializer : ISerializer
    {
        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
