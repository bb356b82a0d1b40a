/*
 * Wraps RestSharp behind one method per HTTP verb. Each call builds a fresh client and request,
 * runs it synchronously and converts the response with RestResult. BaseUrl and the optional basic
 * authenticator are the only state kept between calls, so set BaseUrl, and call
 * CreateBasicAuthenticator if needed, before sending anything. Every verb passes its arguments
 * through CreateRestRequest, which adds headers, parameters, URL segments, query strings, a JSON
 * body, files and a timeout in that order.
 */
using RenraVia.Logic.FileUpload;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Cache;
using System.Text;

namespace RenraVia.Logic.Client
{
    /// <summary>
    /// Keeps nothing per request, so one instance can issue any number of calls; only the
    /// authenticator and base URL persist.
    /// </summary>
    internal abstract class RestSharpClientBase : IClientBase
    {
        /// <summary>
        /// Set at most once, by CreateBasicAuthenticator, and attached to every client that
        /// CreateRestClient builds; while it is null, no authenticator is attached.
        /// </summary>
        private IAuthenticator Authenticator { get; set; }

        /// <summary>
        /// Root address that each relative URI is resolved against; it is read again on every call,
        /// so changing it affects only later requests.
        /// </summary>
        internal string BaseUrl { get; set; }

        /// <summary>
        /// Builds one request from optional pieces. Each null collection is skipped, and an empty
        /// file list is treated the same as null.
        /// </summary>
        private IRestRequest CreateRestRequest(
            Method method,
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            int? requestTimeout = null)
        {
            var restRequest = new RestRequest(relativeUri, method);
            // Only verbs that may carry a body get JSON format and the Newtonsoft serializer, so
            // JsonProperty attributes on a body object are honoured. GET and DELETE keep
            // RestSharp's default serializer.
            if (method == Method.POST || method == Method.PUT || method == Method.PATCH)
            {
                restRequest.RequestFormat = DataFormat.Json;
                restRequest.JsonSerializer = new NewtonsoftJsonSerializer();
            }

            if (headers != null)
            {
                // A dictionary cannot hold the same key twice, so each header name is added at
                // most once here.
                foreach (var keyValue in headers)
                {
                    restRequest.AddHeader(keyValue.Key, keyValue.Value);
                }
            }

            if (parameters != null)
            {
                foreach (var keyValue in parameters)
                {
                    // AddParameter without a parameter type lets RestSharp place the value by
                    // verb, in the query string for GET and in the form body for POST-like verbs.
                    restRequest.AddParameter(keyValue.Key, keyValue.Value);
                }
            }

            if (urlSegments != null)
            {
                foreach (var keyValue in urlSegments)
                {
                    // Fills a {name} placeholder in relativeUri; for example, "users/{id}" with
                    // the segment id=5 becomes "users/5".
                    restRequest.AddUrlSegment(keyValue.Key, keyValue.Value);
                }
            }

            if (queryStrings != null)
            {
                foreach (var keyValue in queryStrings)
                {
                    // Always goes to the query string, whatever the verb, unlike the untyped
                    // parameters above.
                    restRequest.AddQueryParameter(keyValue.Key, keyValue.Value);
                }
            }

            if (body != null)
            {
                // Serialized by whichever JSON serializer the request has at this point, which is
                // set above only for POST, PUT and PATCH.
                restRequest.AddJsonBody(body);
            }

            if (fileList != null && fileList.Any())
            {
                // Each file becomes one multipart part keyed by file.Name and carrying its
                // FileName and ContentType.
                fileList.ForEach(file =>
                {
                    restRequest.AddFileBytes(file.Name, file.Content, file.FileName, file.ContentType);
                });
            }

            // Only the Get methods pass a timeout; without one, the request keeps RestSharp's
            // default timeout. The value is in milliseconds.
            if (requestTimeout.HasValue)
            {
                restRequest.Timeout = requestTimeout.Value;
            }

            return restRequest;
        }

        /// <summary>
        /// Creates a new client on every call, so the cache level chosen by the verb method applies
        /// to that request only.
        /// </summary>
        private IRestClient CreateRestClient(string baseUrl, RequestCacheLevel cachePolicyLevel)
        {
            return
                new RestClient(string.Format(baseUrl))
                {
                    Authenticator = this.Authenticator,
                    CachePolicy = new RequestCachePolicy(cachePolicyLevel),
                };
        }

        /// <summary>
        /// Sets the authenticator only once, and later calls are ignored while one exists. A blank
        /// username or password leaves it unset, so requests go out without basic authentication.
        /// </summary>
        public void CreateBasicAuthenticator(string username, string password)
        {
            if (this.Authenticator == null && !(string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password)))
            {
                this.Authenticator = new HttpBasicAuthenticator(username, password);
            }
        }

        /// <summary>
        /// The cache level defaults to NoCacheNoStore, so responses are neither served from the
        /// local cache nor stored in it.
        /// </summary>
        public IRestResult Post(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore)
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            var request = CreateRestRequest(Method.POST, relativeUri, headers, parameters, urlSegments, queryStrings, body, fileList);

            // Execute blocks the caller until the response arrives or the request fails.
            var restResult = RestResult.Convert(client.Execute(request));

            return restResult;
        }

        /// <summary>
        /// RestSharp deserializes the response body into TResponse, and the new() constraint
        /// matches the one on Execute&lt;T&gt;.
        /// </summary>
        public IRestResult<TResponse> Post<TResponse>(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore)
            where TResponse : new()
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            var request = CreateRestRequest(Method.POST, relativeUri, headers, parameters, urlSegments, queryStrings, body, fileList);

            var restResult = RestResult<TResponse>.Convert(client.Execute<TResponse>(request));

            return restResult;
        }

        /// <summary>
        /// Follows the same flow as Post but uses PUT; the body and files are optional.
        /// </summary>
        public IRestResult Put(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore)
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            var request = CreateRestRequest(Method.PUT, relativeUri, headers, parameters, urlSegments, queryStrings, body, fileList);

            var restResult = RestResult.Convert(client.Execute(request));

            return restResult;
        }

        public IRestResult<TResponse> Put<TResponse>(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore)
            where TResponse : new()
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            var request = CreateRestRequest(Method.PUT, relativeUri, headers, parameters, urlSegments, queryStrings, body, fileList);

            var restResult = RestResult<TResponse>.Convert(client.Execute<TResponse>(request));

            return restResult;
        }

        /// <summary>
        /// GET sends no body and no files, but unlike the other verbs it accepts a request timeout.
        /// </summary>
        public IRestResult<TResponse> Get<TResponse>(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore,
            int? requestTimeout = null)
            where TResponse : new()
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            // Null is passed for the body and file list so that requestTimeout lands in the last
            // positional parameter.
            var request = CreateRestRequest(Method.GET, relativeUri, headers, parameters, urlSegments, queryStrings, null, null, requestTimeout);

            var restResult = RestResult<TResponse>.Convert(client.Execute<TResponse>(request));

            return restResult;
        }

        public IRestResult Get(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore,
            int? requestTimeout = null)
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            var request = CreateRestRequest(Method.GET, relativeUri, headers, parameters, urlSegments, queryStrings, null, null, requestTimeout);

            // The body stays plain text; use Get<TResponse> to have it deserialized instead.
            var restResult = RestResult.Convert(client.Execute(request));

            return restResult;
        }

        /// <summary>
        /// PATCH takes a body but no files and no timeout, and it still gets the Newtonsoft
        /// serializer from CreateRestRequest.
        /// </summary>
        public IRestResult Patch(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore)
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            var request = CreateRestRequest(Method.PATCH, relativeUri, headers, parameters, urlSegments, queryStrings, body);

            var restResult = RestResult.Convert(client.Execute(request));

            return restResult;
        }

        /// <summary>
        /// DELETE may carry a body and files, but the body is serialized by RestSharp's default
        /// serializer because CreateRestRequest switches serializers only for POST, PUT and PATCH.
        /// </summary>
        public IRestResult Delete(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore)
        {
            var client = CreateRestClient(BaseUrl, cachePolicyLevel);
            var request = CreateRestRequest(Method.DELETE, relativeUri, headers, parameters, urlSegments, queryStrings, body, fileList);

            var restResult = RestResult.Convert(client.Execute(request));

            return restResult;
        }
    }
}
