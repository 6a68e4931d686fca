namespace EVVEVEX.Promise
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// A promise that carries no result. Promise implements it, and so does every Promise&lt;TResult&gt;
    /// through its base; IPromise&lt;TResult&gt; hides the members whose result type it changes.
    /// </summary>
    public interface IPromise
    {
        PromiseState State { get; }

        /// <summary>The rejection error; null until rejected.</summary>
        object Error { get; }

        /// <summary>Yield this from a coroutine to wait until the promise settles.</summary>
        IEnumerator Wait();

        IPromise WaitMainThread();

        IPromise Then(PromiseEventHandler<Void, Void> onResolved, PromiseEventHandler<object, Void> onRejected);

        IPromise<TNextResult> Then<TNextResult>(PromiseEventHandler<Void, TNextResult> onResolved,
                                                PromiseEventHandler<object, TNextResult> onRejected);

        IPromise<TNextResult> Then<TNextResult>(Func<TNextResult> onResolved);

        IPromise Then(Action onResolved);

        IPromise Then(Action<IDeferred> onResolved);

        IPromise<TNextResult> Then<TNextResult>(Action<IDeferred<TNextResult>> onResolved);

        IPromise<TNextResult> ThenPromise<TNextResult>(Func<IPromise<TNextResult>> onResolved);

        IPromise ThenPromiseVoid(Func<IPromise> onResolved);

        IPromise ThenCoroutine(Func<SE9TriedCoroutine> onResolved);

        IPromise ThenCoroutine(Func<IEnumerator> onResolved, MonoBehaviour behaviour);

        IPromise Catch(Action<object> onRejected);

        IPromise Catch<TError>(Action<TError> onRejected);

        IPromise Catch(Action<object, IDeferred> onRejected);

        IPromise Catch<TError>(Action<TError, IDeferred> onRejected);

        IPromise CatchToPromise(Func<object, IPromise> onRejected);

        IPromise CatchToPromise<TError>(Func<TError, IPromise> onRejected);

        /// <summary>Resolves instead of rejecting when the error is a TError.</summary>
        IPromise Ignore<TError>();

        IPromise Finally(Action onSettled);

        IPromise Finally(Action<IDeferred> onSettled);

        void Callback(Action onResolved, Action<object> onRejected);

        void Callback<TError>(Action onResolved, Action<TError> onRejected);

        void Callback(Action<bool, object> callback);

        IPromise PipeError<TError>(Func<TError, object> pipe);

        IPromise PipeError(Func<object, object> pipe);

        /// <summary>Runs the action once resolved: at once if already resolved, never if rejected.</summary>
        void ExecuteOnResolved(Action nextAction);

        /// <summary>Runs the action with the error once rejected, and marks the error as handled.</summary>
        void ExecuteOnRejected(Action<object> nextAction);
    }
}
