// Stand-in for UnityEngine.Networking.UnityWebRequest, WWW and WWWForm (Unity engine API): written from the
// game's calls. Real HTTP through HttpClient; the request runs in the background and the game polls isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Runs each request on a background task through one shared HttpClient, storing the status
    /// code and body before setting isDone and the operation's done flag, which the game polls; WWW
    /// sends its request as soon as it is constructed.
    /// </summary>
    public class DownloadHandler
    {
        internal byte[] m_data = new byte[0];
        public byte[] data { get { return m_data; } }
        public string text { get { return Encoding.UTF8.GetString(m_data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly HttpMethod m_method;
        HttpContent m_content;
        volatile bool m_done;
        UnityWebRequestAsyncOperation m_op;

        public string url { get; set; }
        public int timeout { get; set; }
        public bool isDone { get { return m_done; } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        UnityWebRequest(string url, HttpMethod method, HttpContent content) { this.url = url; m_method = method; m_content = content; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, HttpMethod.Get, null); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri, HttpMethod.Post, new StringContent(Uri.EscapeDataString(postData ?? "").Replace("%20", "+"), Encoding.UTF8, "application/x-www-form-urlencoded"));
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest(uri, HttpMethod.Post, new FormUrlEncodedContent(formFields));
        }
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            return new UnityWebRequest(uri, HttpMethod.Post, new FormUrlEncodedContent(form.m_fields));
        }

        [Obsolete] public AsyncOperation Send() { return SendWebRequest(); }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send returns the same operation here, while Unity throws an
            // InvalidOperationException instead.
            if (m_op != null) return m_op;
            m_op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Run);
            return m_op;
        }

        async Task Run()
        {
            try
            {
                // A timeout of 0 gives 100 seconds here, while in Unity 0 means no timeout at all.
                using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100)))
                using (var msg = new HttpRequestMessage(m_method, url) { Content = m_content })
                using (HttpResponseMessage resp = await s_client.SendAsync(msg, cts.Token))
                {
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.m_data = await resp.Content.ReadAsByteArrayAsync();
                    if (isHttpError) error = "HTTP/1.1 " + responseCode;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            m_done = true;
            m_op.m_done = true;
        }

        /// <summary>
        /// Abort does nothing here, unlike Unity, which cancels the request in flight.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { m_fields[fieldName] = value; }
        public void AddField(string fieldName, int i) { m_fields[fieldName] = i.ToString(); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_req;
        public WWW(string url) { m_req = Networking.UnityWebRequest.Get(url); m_req.SendWebRequest(); }
        public WWW(string url, WWWForm form) { m_req = Networking.UnityWebRequest.Post(url, form); m_req.SendWebRequest(); }
        public bool isDone { get { return m_req.isDone; } }
        public string error { get { return m_req.error; } }
        public string text { get { return m_req.downloadHandler.text; } }
        public byte[] bytes { get { return m_req.downloadHandler.data; } }
        public override bool keepWaiting { get { return !m_req.isDone; } }
        public void Dispose() { }
    }
}
