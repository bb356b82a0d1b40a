/*
 * Declares the contract for a REST client that can set up basic authentication and send GET, POST,
 * PATCH and DELETE requests, along with the result shapes those calls return. Each request method
 * takes a relative URI. Headers, parameters, URL segments and query strings are optional
 * dictionaries that default to null, and the cache level defaults to NoCacheNoStore.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Cache;

namespace RenraVia.Logic.Client
{
    interface IClientBase
    {
        void CreateBasicAuthenticator(string username, string password);
        /// <summary>
        /// Only the GET overloads accept a request timeout, and it is nullable.
        /// </summary>
        IRestResult Get(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore,
            int? requestTimeout = null);
        /// <summary>
        /// The new() constraint requires TResponse to have a public parameterless constructor; the
        /// typed POST has the same constraint.
        /// </summary>
        IRestResult<TResponse> Get<TResponse>(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore,
            int? requestTimeout = null) where TResponse : new();
        /// <summary>
        /// POST and DELETE accept both an object body and a list of File items, while PATCH takes a
        /// body but no file list.
        /// </summary>
        IRestResult Post(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore);
        IRestResult<TResponse> Post<TResponse>(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore) where TResponse : new();
        IRestResult Patch(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore);
        IRestResult Delete(
            string relativeUri,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> parameters = null,
            Dictionary<string, string> urlSegments = null,
            Dictionary<string, string> queryStrings = null,
            object body = null,
            List<File> fileList = null,
            RequestCacheLevel cachePolicyLevel = RequestCacheLevel.NoCacheNoStore);
    }
    interface IResponse
    {
        bool IsSuccess { get; }
        string Error { get; }
        bool TryAgain { get; }
    }
    /// <summary>
    /// Every member has a setter, so any code holding a result can fill it in or change it.
    /// </summary>
    interface IRestResult
    {
        string Result { get; set; }
        HttpStatusCode StatusCode { get; set; }
        string StatusDescription { get; set; }
        Exception Exception { get; set; }
        string ErrorMessage { get; set; }
        byte[] RawBytes { get; set; }
    }
    interface IRestResult<TResponse> : IRestResult
    {
        /// <summary>
        /// This typed Result hides the inherited string Result, so an implementing class must
        /// implement at least one of them explicitly. Which one a caller sees depends on the static
        /// type it uses.
        /// </summary>
        TResponse Result { get; set; }
    }
}
