using System;
namespace EVVEVEX.Promise
{
    /// <summary>
    /// Represents the void type. This class exists due to a CLR limitation with "System.Void" (no instances, no inheritance, no covariance).
    /// </summary>
    public class Void { }
}
