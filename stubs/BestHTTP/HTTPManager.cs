// Stand-in for BestHTTP's HTTPManager: sends each request with .NET's HttpClient on the thread pool and,
// once a frame from the engine's frame loop (UnityEngine.EngineLoop.BeforeFrame), reports progress and
// finishes the requests whose answer arrived: sets State, Response and Exception, then calls Callback.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public static class HTTPManager
    {
        /// <summary>Default Timeout of new requests.</summary>
        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Cookies are never sent or kept here, because UseCookies is off and no Set-Cookie header
        /// is read back. BestHTTP, by default, stores the cookies it receives and sends them again
        /// on later requests.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.None,
            UseCookies = false
        })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private class Transfer
        {
            public HTTPRequest Request;
            public int Downloaded;
            public int DownloadLength;
            public int ReportedDownloaded = -1;
            public volatile bool Done;
            public HTTPRequestStates FinalState;
            public HTTPResponse Response;
            public Exception Exception;
        }

        private static readonly List<Transfer> active = new List<Transfer>();
        private static readonly object activeLock = new object();

        internal static HTTPRequest SendRequest(HTTPRequest request)
        {
            var transfer = new Transfer { Request = request };
            request.State = HTTPRequestStates.Processing;
            lock (activeLock)
            {
                active.Add(transfer);
            }
            // Unsubscribe first so that the handler is never added twice.
            UnityEngine.EngineLoop.BeforeFrame -= OnUpdate;
            UnityEngine.EngineLoop.BeforeFrame += OnUpdate;
            Interlocked.Increment(ref UnityEngine.EngineLoop.Fetching);
            Task.Run(() => Run(transfer));
            return request;
        }

        private static bool IsFinite(TimeSpan t)
        {
            return t > TimeSpan.Zero && t.TotalMilliseconds < int.MaxValue;
        }

        private static async Task Run(Transfer transfer)
        {
            var request = transfer.Request;
            var total = new CancellationTokenSource();
            if (IsFinite(request.Timeout))
                total.CancelAfter(request.Timeout);
            var step = CancellationTokenSource.CreateLinkedTokenSource(total.Token);
            bool headersReceived = false;
            try
            {
                var message = new HttpRequestMessage(ToHttpMethod(request.MethodType), request.Uri);
                if (request.RawData != null)
                    message.Content = new ByteArrayContent(request.RawData);
                foreach (var header in request.Headers)
                {
                    if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.Content == null)
                            message.Content = new ByteArrayContent(new byte[0]);
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    else
                    {
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                message.Headers.ConnectionClose = !request.IsKeepAlive;

                // The read/write timeout covers sending the request and waiting for the headers, then
                // each read of the body.
                if (IsFinite(request.ReadWriteTimeout))
                    step.CancelAfter(request.ReadWriteTimeout);
                using (var answer = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, step.Token).ConfigureAwait(false))
                {
                    headersReceived = true;
                    var headers = new Dictionary<string, List<string>>();
                    foreach (var h in answer.Headers)
                        AddHeaders(headers, h.Key, h.Value);
                    foreach (var h in answer.Content.Headers)
                        AddHeaders(headers, h.Key, h.Value);
                    long? length = answer.Content.Headers.ContentLength;
                    transfer.DownloadLength = length.HasValue ? (int)length.Value : 0;

                    var body = new MemoryStream();
                    using (var stream = await answer.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        var buffer = new byte[16 * 1024];
                        while (true)
                        {
                            if (IsFinite(request.ReadWriteTimeout))
                                step.CancelAfter(request.ReadWriteTimeout);
                            int read = await stream.ReadAsync(buffer, 0, buffer.Length, step.Token).ConfigureAwait(false);
                            if (read <= 0)
                                break;
                            body.Write(buffer, 0, read);
                            transfer.Downloaded = (int)body.Length;
                        }
                    }
                    transfer.Response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, headers, body.ToArray());
                    transfer.FinalState = HTTPRequestStates.Finished;
                }
            }
            catch (OperationCanceledException)
            {
                // As in BestHTTP, a time-out is told by the state alone, with no exception.
                bool stepTimedOut = !total.IsCancellationRequested;
                // No answer at all within the read/write time counts as a connection time-out.
                transfer.FinalState = stepTimedOut && !headersReceived
                    ? HTTPRequestStates.ConnectionTimedOut
                    : HTTPRequestStates.TimedOut;
            }
            catch (Exception ex)
            {
                transfer.Exception = ex is HttpRequestException && ex.InnerException != null ? ex.InnerException : ex;
                transfer.FinalState = HTTPRequestStates.Error;
            }
            finally
            {
                step.Dispose();
                total.Dispose();
                transfer.Done = true;
                Interlocked.Decrement(ref UnityEngine.EngineLoop.Fetching);
            }
        }

        private static void AddHeaders(Dictionary<string, List<string>> headers, string name, IEnumerable<string> values)
        {
            List<string> list;
            var key = name.ToLowerInvariant();
            if (!headers.TryGetValue(key, out list))
                headers[key] = list = new List<string>();
            list.AddRange(values);
        }

        private static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return new HttpMethod("PATCH");
                default: return HttpMethod.Get;
            }
        }

        /// <summary>Runs on the main thread before each frame.</summary>
        private static void OnUpdate()
        {
            Transfer[] transfers;
            lock (activeLock)
            {
                transfers = active.ToArray();
            }
            foreach (var transfer in transfers)
            {
                var request = transfer.Request;
                bool done = transfer.Done;
                int downloaded = transfer.Downloaded;
                if (downloaded != transfer.ReportedDownloaded && (downloaded > 0 || done))
                {
                    transfer.ReportedDownloaded = downloaded;
                    request.Downloaded = downloaded;
                    request.DownloadLength = transfer.DownloadLength;
                    if (request.OnProgress != null)
                        Report(() => request.OnProgress(request, downloaded, transfer.DownloadLength));
                }
                if (!done)
                    continue;
                lock (activeLock)
                {
                    active.Remove(transfer);
                }
                request.Response = transfer.Response;
                request.Exception = transfer.Exception;
                request.State = transfer.FinalState;
                if (request.Callback != null)
                    Report(() => request.Callback(request, request.Response));
            }
        }

        private static void Report(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }
    }
}
