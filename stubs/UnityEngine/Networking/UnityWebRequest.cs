// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (UnityWebRequest module): real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient s_client = new HttpClient();

        private readonly string m_method;
        private readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            m_method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public Result result { get; private set; }

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            m_headers.Add(new KeyValuePair<string, string>(name, value));
        }

        // The request runs on a worker; its completion is handed to the frame loop that sent it.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unlike Unity, which throws InvalidOperationException when a request is sent twice,
            // this stub just sends it again.
            var operation = new UnityWebRequestAsyncOperation(this);
            EngineHost.EnsureContext();
            SynchronizationContext frameLoop = SynchronizationContext.Current;
            Task.Run(SendAsync).ContinueWith(_ => frameLoop.Post(__ => operation.SetDone(), null));
            return operation;
        }

        private async Task SendAsync()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(m_method), url);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var header in m_headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using HttpResponseMessage response = await s_client.SendAsync(message);
                responseCode = (long)response.StatusCode;
                downloadHandler?.ReceiveData(await response.Content.ReadAsByteArrayAsync());
                if (responseCode >= 400)
                {
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                    result = Result.ProtocolError;
                }
                else
                {
                    result = Result.Success;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }
    }
}
