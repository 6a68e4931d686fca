namespace EVVEVEX.Promise
{
    using System;

    /// <summary>
    /// The settling side of a promise with a result (Promise&lt;TResult&gt;.Deferred).
    /// </summary>
    public interface IDeferred<TResult>
    {
        IPromise<TResult> Promise { get; }

        Action<TResult> Resolve { get; }

        Action<object> Reject { get; }

        void OnSuccess(TResult result);

        void OnFailure(object error);
    }
}
