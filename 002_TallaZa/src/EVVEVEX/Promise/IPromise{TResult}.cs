/*
 * Declares the promise state enum and the result-carrying promise contract. IPromise<TResult>
 * extends IPromise with overloads that pass TResult to continuations. It also redeclares several
 * base members so that they return the typed promise.
 */
namespace EVVEVEX.Promise
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Pending is 0, Resolved 1 and Rejected 2, so default(PromiseState) is Pending. Running and
    /// Failed share the values of Pending and Rejected, so they compare equal to them. A switch
    /// that lists both Pending and Running fails to compile because the case labels repeat.
    /// </summary>
    public enum PromiseState
    {
        Pending,
        Resolved,
        Rejected,

        /// <summary>Older name of Pending: not settled yet.</summary>
        Running = Pending,

        /// <summary>Older name of Rejected.</summary>
        Failed = Rejected
    }

    /// <summary>
    /// Finally, PipeError, Catch and WaitMainThread share names with IPromise members and hide them
    /// here to return IPromise&lt;TResult&gt;. Chains through them keep the result type, but a call
    /// through an IPromise reference reaches the base members.
    /// </summary>
    public interface IPromise<TResult> : IPromise, IPromiseWithResult
    {
        TResult Result { get; }

        void ExecuteOnResolvedWithResult(Action<TResult> action);

        IPromise Then(PromiseEventHandler<TResult, Void> onResolved, PromiseEventHandler<object, Void> onRejected);

        IPromise<TNextResult> Then<TNextResult>(PromiseEventHandler<TResult, TNextResult> onResolved,
                                                PromiseEventHandler<object, TNextResult> onRejected);

        /// <summary>
        /// This returns plain IPromise, so the result is consumed and the chain continues without
        /// one.
        /// </summary>
        IPromise Then(Action<TResult> onResolved);

        IPromise<TNextResult> Then<TNextResult>(Func<TResult, TNextResult> onResolved);

        IPromise Then(Action<TResult, IDeferred> onResolved);

        IPromise<TNextResult> Then<TNextResult>(Action<TResult, IDeferred<TNextResult>> onResolved);

        IPromise ThenPromiseVoid(Func<TResult, IPromise> onResolved);

        IPromise<TNextResult> ThenPromise<TNextResult>(Func<TResult, IPromise<TNextResult>> onResolved);

        /// <summary>
        /// The coroutine overloads return IPromise&lt;TResult&gt;, not a new result type.
        /// </summary>
        IPromise<TResult> ThenCoroutine(Func<TResult, SE9TriedCoroutine> onResolved);

        IPromise<TResult> ThenCoroutine(Func<TResult, IEnumerator> onResolved, MonoBehaviour behaviour);

        IPromise<TResult> ThenCoroutine(Func<SE9TriedCoroutine> onResolved);

        IPromise<TResult> ThenCoroutine(Func<IEnumerator> onResolved, MonoBehaviour behaviour);

        /// <summary>
        /// Each recovery overload must produce a TResult, either directly, through the deferred or
        /// through a promise. This keeps the chain typed after a rejection.
        /// </summary>
        IPromise<TResult> Catch(Func<object, TResult> onRejected);

        IPromise<TResult> Catch<TError>(Func<TError, TResult> onRejected);

        IPromise<TResult> Catch(Action<object, IDeferred<TResult>> onRejected);

        IPromise<TResult> Catch<TError>(Action<TError, IDeferred<TResult>> onRejected);

        IPromise<TResult> CatchToPromise(Func<object, IPromise<TResult>> onRejected);

        IPromise<TResult> CatchToPromise<TError>(Func<TError, IPromise<TResult>> onRejected);

        IPromise<TResult> Finally(Action onSettled);

        IPromise<TResult> Finally(Action<IDeferred> onSettled);

        void Callback(Action<TResult> onResolved, Action<object> onRejected);

        void Callback<TError>(Action<TResult> onResolved, Action<TError> onRejected);

        void Callback(Action<bool, TResult, object> callback);

        IPromise<TResult> ContinueIf(Func<TResult, bool> predicate);

        IPromise<TResult> PipeError(Func<object, object> pipe);

        IPromise<TResult> PipeError<TError>(Func<TError, object> pipe);

        IPromise<TResult> WaitMainThread();
    }
}
