// Stand-in for BestHTTP's HTTPRequestStates: the life cycle of an HTTPRequest. Every state after
// Processing is final.
namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }
}
