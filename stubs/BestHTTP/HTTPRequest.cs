// Stand-in for BestHTTP's HTTPRequest: a request that HTTPManager really sends with HttpClient. State,
// Response and Exception change, and Callback and OnProgress run, only on the main thread, from the
// engine's frame loop, as in BestHTTP.
using System;
using System.Collections.Generic;

namespace BestHTTP
{
    public class HTTPRequest
    {
        internal readonly Dictionary<string, List<string>> Headers = new Dictionary<string, List<string>>();

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            IsKeepAlive = true;
            Timeout = HTTPManager.RequestTimeout;
            ReadWriteTimeout = TimeSpan.MaxValue;
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }

        internal HTTPMethods MethodType { get; private set; }

        /// <summary>The body sent as it is.</summary>
        public byte[] RawData { get; set; }

        public bool IsKeepAlive { get; set; }

        /// <summary>Time the whole request may take, from Send to the last byte.</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>Time a single read or write may wait.</summary>
        public TimeSpan ReadWriteTimeout { get; set; }

        /// <summary>Kept for callers; requests are not queued, each one is sent at once.</summary>
        public int Priority { get; set; }

        public OnRequestFinishedDelegate Callback;

        public OnDownloadProgressDelegate OnProgress;

        public HTTPRequestStates State { get; internal set; }

        public HTTPResponse Response { get; internal set; }

        /// <summary>Why the request failed when State is Error.</summary>
        public Exception Exception { get; internal set; }

        /// <summary>Body bytes received so far, updated on the main thread.</summary>
        public int Downloaded { get; internal set; }

        /// <summary>Content-Length of the answer, 0 while unknown.</summary>
        public int DownloadLength { get; internal set; }

        public void AddHeader(string name, string value)
        {
            List<string> values;
            if (!Headers.TryGetValue(name, out values))
                Headers[name] = values = new List<string>();
            values.Add(value);
        }

        public HTTPRequest Send()
        {
            return HTTPManager.SendRequest(this);
        }
    }
}
