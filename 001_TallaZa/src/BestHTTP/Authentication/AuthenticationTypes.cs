/*
 * Names the HTTP authentication schemes: Basic, Digest, or Unknown.
 */
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
