// Stand-in for the Unity engine: WWW, a web request (real HTTP GET or POST, or a file:// read) that a coroutine can wait on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_pClient = new HttpClient();

        private readonly Task<Result> m_pTask;

        private sealed class Result
        {
            public byte[] ary_byData = new byte[0];
            public string strError;
        }

        /// Sends a GET request.
        public WWW(string url)
        {
            m_pTask = Send(url, null, null);
        }

        /// Sends the data as the body of a POST request.
        public WWW(string url, byte[] postData)
        {
            m_pTask = Send(url, postData, null);
        }

        /// Sends the data as the body of a POST request with the given headers.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_pTask = Send(url, postData, headers);
        }

        private WWW(string url, Hash128 hash)
        {
            // A file read is done when Send returns: the version is marked on this thread, so the
            // frame loop waiting on isDone does not wait for a free worker thread.
            m_pTask = Send(url, null, null).ContinueWith(t =>
            {
                if (t.Result.strError == null)
                {
                    Caching.MarkAsCached(url, hash);
                }
                return t.Result;
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// Downloads the asset bundle, and marks that version as cached once it has come.
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, hash);
        }

        private static Task<Result> Send(string strURL, byte[] ary_byPostData, Dictionary<string, string> dct_strHeaders)
        {
            Uri pUri;
            if (Uri.TryCreate(strURL, UriKind.Absolute, out pUri) && pUri.IsFile)
            {
                Result pResult = new Result();
                try
                {
                    pResult.ary_byData = File.ReadAllBytes(pUri.LocalPath);
                }
                catch (Exception pEx)
                {
                    pResult.strError = "Couldn't open file " + pUri.LocalPath + ": " + pEx.Message;
                }
                return Task.FromResult(pResult);
            }
            return SendHttp(strURL, ary_byPostData, dct_strHeaders);
        }

        private static async Task<Result> SendHttp(string strURL, byte[] ary_byPostData, Dictionary<string, string> dct_strHeaders)
        {
            Result pResult = new Result();
            try
            {
                HttpRequestMessage pRequest = new HttpRequestMessage(ary_byPostData != null ? HttpMethod.Post : HttpMethod.Get, strURL);
                if (ary_byPostData != null)
                {
                    pRequest.Content = new ByteArrayContent(ary_byPostData);
                    pRequest.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (dct_strHeaders != null)
                {
                    foreach (KeyValuePair<string, string> kvp in dct_strHeaders)
                    {
                        if (!pRequest.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value) && pRequest.Content != null)
                        {
                            pRequest.Content.Headers.Remove(kvp.Key);
                            pRequest.Content.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value);
                        }
                    }
                }
                using (pRequest)
                using (HttpResponseMessage pResponse = await s_pClient.SendAsync(pRequest).ConfigureAwait(false))
                {
                    pResult.ary_byData = await pResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!pResponse.IsSuccessStatusCode)
                    {
                        pResult.strError = (int)pResponse.StatusCode + " " + pResponse.ReasonPhrase;
                    }
                }
            }
            catch (Exception pEx)
            {
                pResult.strError = pEx.InnerException != null ? pEx.InnerException.Message : pEx.Message;
            }
            return pResult;
        }

        public bool isDone { get { return m_pTask.IsCompleted; } }

        public float progress { get { return isDone ? 1f : 0f; } }

        /// Null while the request runs and when it succeeded.
        public string error { get { return isDone ? m_pTask.Result.strError : null; } }

        public byte[] bytes { get { return isDone ? m_pTask.Result.ary_byData : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// The image that came, as a texture (its size read from the PNG data).
        public Texture2D texture
        {
            get
            {
                Texture2D pTexture = new Texture2D(2, 2);
                pTexture.LoadImage(bytes);
                return pTexture;
            }
        }

        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }

        public void Dispose()
        {
        }

        /// Escapes the text for a URL as a form does (a space becomes '+').
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
