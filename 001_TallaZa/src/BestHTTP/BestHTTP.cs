/*
 * Shared HTTP types: request methods, delegates for connection recycling, download and upload
 * progress, header enumeration, redirection and completion, a protocol enum, and an interface
 * polled through HandleEvents.
 */
using System;
using System.Collections.Generic;

using BestHTTP.Extensions;

namespace BestHTTP
{
    /// <summary>
    /// Backed by a byte, so the six methods hold values 0 to 5 in declared order.
    /// </summary>
    public enum HTTPMethods : byte
    { 
#pragma warning disable
        Get, Head, Post, Put, Delete, Patch
#pragma warning restore
    };

    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
    /// <summary>
    /// Download progress uses int counts while upload progress uses long.
    /// </summary>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);
    /// <summary>
    /// Unlike the other callbacks, this one returns a bool.
    /// </summary>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum SupportedProtocols
    { 
        Unknown,
        HTTP
    };
    public interface IProtocol
    {
        bool IsClosed { get; }
        void HandleEvents();
    }
}
