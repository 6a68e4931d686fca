// Stand-in for BestHTTP's ConnectionBase: only named by the project's HTTPConnectionRecycledDelegate;
// the stand-in's requests go through HttpClient, so no connection object exists.
namespace BestHTTP
{
    public abstract class ConnectionBase
    {
    }
}
