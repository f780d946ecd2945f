// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation, doing the real
// transfer on a background Task: file:// URLs and plain paths are read from disk, http(s) goes through one
// shared HttpClient. The result is applied on the main thread by WebRequestPump, so a request completes
// (isDone, result, the download handler's content, then the operation's Finish) in the first frame's
// Update after its transfer has ended; never inside SendWebRequest.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => webRequest = request;
        public UnityWebRequest webRequest { get; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource m_Abort = new CancellationTokenSource();
        UnityWebRequestAsyncOperation m_Operation;
        internal Task<Response> m_Transfer;

        public UnityWebRequest(string url, string method = "GET") { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        /// <summary>The HTTP status; 200 for a file read, 0 when nothing answered, -1 before the end.</summary>
        public long responseCode { get; private set; } = -1;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request parameters cannot be modified");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            string u = url, m = method;
            int t = timeout;
            m_Transfer = Task.Run(() => Transfer(u, m, t, m_Abort.Token));
            WebRequestPump.Add(this);
            return m_Operation;
        }

        /// <summary>Main thread, once the transfer has ended: stores the result, fills the download
        /// handler (a texture or clip that cannot be made turns Success into DataProcessingError), finishes.</summary>
        internal void Complete()
        {
            var r = m_Transfer.IsCompletedSuccessfully ? m_Transfer.Result : Response.Fail("Unknown Error");
            responseCode = r.Code;
            result = r.Result;
            error = r.Error;
            if (downloadHandler != null && downloadHandler.Receive(r.Data, result == Result.Success, url) != null)
            {
                result = Result.DataProcessingError;
                error = "Data Processing Error, see Download Handler error";
            }
            isDone = true;
            m_Operation.Finish();
        }

        /// <summary>Aborts a transfer still running (it then ends as a ConnectionError "Request aborted").</summary>
        public void Dispose()
        {
            if (!isDone) m_Abort.Cancel();
            downloadHandler?.Dispose();
        }

        internal sealed class Response
        {
            public byte[] Data;
            public long Code;
            public Result Result;
            public string Error;
            public static Response Fail(string error) => new Response { Code = 0, Result = Result.ConnectionError, Error = error };
        }

        static async Task<Response> Transfer(string url, string method, int timeout, CancellationToken abort)
        {
            if (string.IsNullOrEmpty(url)) return Response.Fail("Malformed URL");
            string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath
                : url.Contains("://") ? null : url;
            // A relative path not found in the working folder is read beside the program, as a player started from its folder would.
            if (path != null && !Path.IsPathRooted(path) && !File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, path);
            if (path != null)
            {
                try { return new Response { Data = File.ReadAllBytes(path), Code = 200, Result = Result.Success }; }
                catch (Exception) { return Response.Fail("Cannot connect to destination host"); }
            }
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return Response.Fail("Unsupported Protocol");

            using var cancel = CancellationTokenSource.CreateLinkedTokenSource(abort);
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
                using var response = await s_Http.SendAsync(message, cancel.Token).ConfigureAwait(false);
                var data = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                int code = (int)response.StatusCode;
                return response.IsSuccessStatusCode
                    ? new Response { Data = data, Code = code, Result = Result.Success }
                    : new Response { Data = data, Code = code, Result = Result.ProtocolError, Error = $"HTTP/{response.Version} {code} {response.ReasonPhrase}" };
            }
            catch (OperationCanceledException) { return Response.Fail(abort.IsCancellationRequested ? "Request aborted" : "Request timeout"); }
            catch (HttpRequestException e) when (e.InnerException is SocketException s &&
                (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.NoData || s.SocketErrorCode == SocketError.TryAgain))
            { return Response.Fail("Cannot resolve destination host"); }
            catch (Exception) { return Response.Fail("Cannot connect to destination host"); }
        }
    }
}
