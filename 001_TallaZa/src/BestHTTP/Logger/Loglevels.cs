/*
 * Logging severities ordered from All through None, valued 0 to 5.
 */
using System;

namespace BestHTTP.Logger
{
    public enum Loglevels
    { 
#pragma warning disable
        All, Information, Warning, Error, Exception, None
#pragma warning restore
    }
}
