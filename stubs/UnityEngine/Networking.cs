/*
 * Stand-in for the Unity engine, not Unity's code: a web request that really runs, on a worker
 * thread, through System.Net.
 */
using System;
using System.Net;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        readonly string url;
        readonly string method;
        WebHeaderCollection headers;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, "HEAD");
        }

        public bool isError { get; private set; }
        public string error { get; private set; }

        public AsyncOperation Send()
        {
            AsyncOperation operation = new AsyncOperation();
            new Thread(() =>
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = method;
                    using (WebResponse response = request.GetResponse()) headers = response.Headers;
                }
                catch (Exception e)
                {
                    error = e.Message;
                    isError = true;
                }
                operation.isDone = true;
            }) { IsBackground = true }.Start();
            return operation;
        }

        public string GetResponseHeader(string name)
        {
            return headers == null ? null : headers[name];
        }
    }
}
