// Stand-in for Unity's web requests (UnityEngine.Networking): a real HTTP request through HttpClient that runs in the
// background; its AsyncOperation turns done when the answer, a failure or the timeout has arrived. While a request is
// in flight each engine frame waits up to its real frame time for it, so game time keeps pace with the network.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static partial void BeforeFrame()
        {
            Networking.UnityWebRequest.PaceFrame();
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            // The request is dropped here; Unity's operation returns it from its webRequest
            // property.
            isDone = false;
        }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; } = "application/octet-stream";
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly object Pending = new object();
        static int _inFlight;

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds before the request is given up as a network error; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Nothing stops a second call here; Unity throws if the request was already sent.
            _operation = new UnityWebRequestAsyncOperation(this);
            lock (Pending) _inFlight++;
            Task.Run(Send);
            return _operation;
        }

        async Task Send()
        {
            byte[] body = null;
            long code = 0;
            string failure = null, reason = null;
            using (var cts = new CancellationTokenSource())
            {
                if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var h in _headers)
                    {
                        if (message.Headers.TryAddWithoutValidation(h.Key, h.Value) || message.Content == null) continue;
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var response = await Client.SendAsync(message, cts.Token))
                    {
                        code = (long)response.StatusCode;
                        reason = response.ReasonPhrase;
                        body = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (OperationCanceledException) { failure = "Request timeout"; }
                catch (Exception) { failure = "Cannot connect to destination host"; }
            }
            lock (Pending)
            {
                isNetworkError = failure != null;
                isHttpError = failure == null && code >= 400;
                error = failure ?? (isHttpError ? "HTTP/1.1 " + code + " " + reason : null);
                if (downloadHandler != null) downloadHandler.data = body;
                _operation.isDone = true;
                _inFlight--;
                Monitor.PulseAll(Pending);
            }
        }

        internal static void PaceFrame()
        {
            lock (Pending)
            {
                if (_inFlight > 0) Monitor.Wait(Pending, TimeSpan.FromSeconds(EngineLoop.FrameTime));
            }
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a request still running and disposes its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
