/*
 * Exposes a URL string and builds a BestHTTP HTTPRequest on demand.
 */
using BestHTTP;

public interface IWWWCreatable {
    string Url { get; }
    HTTPRequest CreateRequest();
}
