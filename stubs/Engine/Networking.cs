// Stand-in for the game engine's web requests (not the real engine library): a GET through
// System.Net.Http whose answer is handed to the game on the main thread, in a frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>The text of a finished request.</summary>
    public class DownloadHandler
    {
        internal string m_Text;

        public string text
        {
            get { return m_Text; }
        }
    }

    /// <summary>The operation SendWebRequest returns; completed is raised in the frame after the answer arrives.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>An HTTP GET. The answer is read in the background and applied in EngineHost.Frame.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        static readonly HttpClient s_Client = new HttpClient();
        static readonly List<UnityWebRequest> s_Pending = new List<UnityWebRequest>();

        readonly string m_Url;
        Task<HttpResponseMessage> m_Task;
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url)
        {
            m_Url = url;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Starts the request; the answer arrives in a later frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation();
            m_Operation.webRequest = this;
            try
            {
                m_Task = s_Client.GetAsync(m_Url);
            }
            catch (Exception e)
            {
                m_Task = Task.FromException<HttpResponseMessage>(e);
            }
            s_Pending.Add(this);
            return m_Operation;
        }

        /// <summary>Finishes, on the main thread, the requests whose answer has arrived.</summary>
        internal static void CompleteFinished()
        {
            foreach (UnityWebRequest r in s_Pending.ToArray())
            {
                if (!r.m_Task.IsCompleted) continue;
                s_Pending.Remove(r);
                r.Apply();
                r.m_Operation.Complete();
            }
        }

        void Apply()
        {
            if (m_Task.IsFaulted || m_Task.IsCanceled)
            {
                Exception e = m_Task.Exception != null ? m_Task.Exception.GetBaseException() : null;
                result = Result.ConnectionError;
                error = e != null ? e.Message : "Request canceled";
                return;
            }
            HttpResponseMessage response = m_Task.Result;
            string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (downloadHandler != null) downloadHandler.m_Text = body;
            if (response.IsSuccessStatusCode)
            {
                result = Result.Success;
            }
            else
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        internal static void ResetAll()
        {
            s_Pending.Clear();
        }

        public void Dispose()
        {
            s_Pending.Remove(this);
        }
    }
}
