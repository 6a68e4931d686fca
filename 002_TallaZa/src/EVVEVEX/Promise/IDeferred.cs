namespace EVVEVEX.Promise
{
    using System;

    /// <summary>
    /// The settling side of a result-less promise (Promise.Deferred): call Resolve or Reject, hand
    /// out Promise.
    /// </summary>
    public interface IDeferred
    {
        IPromise Promise { get; }

        Action Resolve { get; }

        Action<object> Reject { get; }

        void OnSuccess();

        void OnFailure(object error);
    }
}
