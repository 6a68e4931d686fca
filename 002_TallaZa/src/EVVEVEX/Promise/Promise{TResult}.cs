/*
 * Implements a promise that carries a value. The constructor runs an executor at once and hands it
 * the resolve and reject callbacks. Resolve listeners registered while pending are queued in a
 * list, and later ones run immediately with the stored Result. Nearly every chaining method (Then,
 * Catch, Finally, ThenCoroutine, ContinueIf, PipeError, Cast) wraps its callbacks in
 * PromiseEventHandler objects and routes them through the two-handler Then, which returns a new
 * promise settled by whichever handler fires. Result, State and the listener list are shared
 * between threads under resolveLock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.Runtime.CompilerServices;

namespace EVVEVEX.Promise
{
	public class Promise<TResult> : Promise, IPromise, IPromiseWithResult, IPromise<TResult>
	{
        /// <summary>
        /// Executor signature: it receives this promise's resolver and rejector, and any exception
        /// it throws is turned into a rejection by the constructor.
        /// </summary>
        public delegate void CallbackAction(Action<TResult> onResolved, Action<object> onRejected);

        private static Action<TResult, Action<TResult>, Action<object>> s_handlerOnResolved;
        /// <summary>
        /// Exposes a promise together with its resolve and reject callbacks, so code outside the
        /// executor can settle it later.
        /// </summary>
        public class Deferred : IDeferred<TResult>
        {
            public Deferred()
            {
                // The Promise constructor runs this executor synchronously, so Resolve and Reject
                // are already assigned when the Deferred constructor returns.
                this.Promise = new Promise<TResult>(delegate(Action<TResult> resolve, Action<object> reject) {
                    this.Resolve = resolve;
                    this.Reject = reject;
                });
            }

            public IPromise<TResult> Promise { get; protected set; }
            public Action<TResult> Resolve { get; protected set; }
            public Action<object> Reject { get; protected set; }

            public void OnSuccess(TResult result)
            {
                this.Resolve(result);
            }

            public void OnFailure(object error)
            {
                this.Reject(error);
            }
        }

        /// <summary>
        /// Resolve listeners queued while the promise is pending; OnResolved runs a copy of them
        /// once, in the order they were added.
        /// </summary>
        private List<Action<TResult>> actionsOnResolved = new List<Action<TResult>>();

        protected Promise(CallbackAction action)
		{
			if(action == null)
				throw new ArgumentNullException("action");

			this.State = PromiseState.Pending;
			// An executor that throws, for example before calling resolve, makes the promise
			// reject with the exception object as its error.
			try
			{
				action(OnResolved, OnRejected);
			}
			catch(Exception ex)
			{
				OnRejected(ex);
			}
        }
        #region IPromiseWithResult member

        object IPromiseWithResult.Result { get { return Result; } }

        #endregion

		#region IPromise<TResult> member

		public TResult Result { get; private set; }

        public static IPromise<TResult> Create(CallbackAction action)
        {
            return new Promise<TResult>(action);
        }

        public static IPromise<TResult> Resolve(TResult result)
        {
            return new Promise<TResult>(
                (resolve, reject) => resolve(result)
            );
        }
        public static IPromise<TResult> Reject(object error)
        {
            return new Promise<TResult>(
                (resolve, reject) => reject(error)
            );
        }

        /// <summary>
        /// Picks a branch promise lazily through IfContext. When the chosen branch delegate is null
        /// (for example condition true but no then), it returns a promise already resolved with
        /// default(TResult).
        /// </summary>
        public static Promise.IfContext<TResult> If(bool condition)
        {
            return new Promise.IfContext<TResult>((then, orElse) =>
            {
                if(condition)
                {
                    if(then != null)
                        return then();
                }
                else
                if(orElse != null)
                    return orElse();

                return Promise.Resolve<TResult>(default(TResult));
            });
        }

        /// <summary>
        /// Pass-through handler that resolves the next promise with the same value; Catch and the
        /// coroutine paths use it so successful results skip the error handler.
        /// </summary>
        public static PromiseEventHandler<TResult, TResult> CreateDefaultHandlerOnResolved()
        {
            return PromiseEventHandler.Create<TResult, TResult>((result, resolve, reject) => resolve(result));
        }

		/// <summary>
		/// Builds the next promise by registering one listener for each outcome on this promise.
		/// Only the listener matching the way this promise settles runs, and its handler decides
		/// how the new promise settles.
		/// </summary>
		public IPromise<TNextResult> Then<TNextResult>(PromiseEventHandler<TResult, TNextResult> onResolved, PromiseEventHandler<object, TNextResult> onRejected)
		{
			return new Promise<TNextResult>((resolve, reject) =>
			{
				ExecuteOnResolvedWithResult(result =>
				{
                    // Invoke already turns handler exceptions into rejections. This catch also
                    // covers a null handler and an exception thrown by reject itself inside
                    // Invoke.
                    try
                    {
                        onResolved.Invoke(result, resolve, reject);
                    }
                    catch (System.Exception ex)
                    {
                        reject(ex);
                    }
                });

				ExecuteOnRejected(error =>
				{
                    try
                    {
                        onRejected.Invoke(error, resolve, reject);
                    }
                    catch (System.Exception ex)
                    {
                        reject(ex);
                    }
                });
			});
		}

        /// <summary>
        /// Void variant: the handler's Void result is dropped and the returned promise resolves
        /// with no value.
        /// </summary>
        public IPromise Then(PromiseEventHandler<TResult, Void> onResolved, PromiseEventHandler<object, Void> onRejected)
		{
            return Promise.Create((resolve, reject) =>
            {
                ExecuteOnResolvedWithResult(result =>
                {
                    try
                    {
                        // The Void value passed to the resolver is ignored; only the fact of
                        // resolution is forwarded.
                        onResolved.Invoke(result, _ => resolve(), reject);
                    }
                    catch (System.Exception ex)
                    {
                        reject(ex);
                    }
                });

                ExecuteOnRejected(error =>
                {
                    try
                    {
                        onRejected.Invoke(error, _ => resolve(), reject);
                    }
                    catch (System.Exception ex)
                    {
                        reject(ex);
                    }
                });
            });

		}

        #region Then
        /// <summary>
        /// The convenience Then overloads below choose a PromiseEventHandler.Create overload by the
        /// callback's shape and pair it with the rejection handler built by
        /// CreateDefaultHandlerOnRejected.
        /// </summary>
        public IPromise Then(Action<TResult> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult>(onResolved),
                CreateDefaultHandlerOnRejected<Void>()
            );
        }
        public IPromise<TNextResult> Then<TNextResult>(Action<TResult, IDeferred<TNextResult>> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult, TNextResult>(onResolved),
                CreateDefaultHandlerOnRejected<TNextResult>()
            );
        }
        public IPromise<TNextResult> Then<TNextResult>(Func<TResult, TNextResult> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult, TNextResult>(onResolved),
                CreateDefaultHandlerOnRejected<TNextResult>()
            );
        }
        public IPromise Then(Action<TResult, IDeferred> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult>(onResolved),
                CreateDefaultHandlerOnRejected<Void>()
            );
        }

        public IPromise<TNextResult> ThenPromise<TNextResult>(Func<TResult, IPromise<TNextResult>> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult, TNextResult>(onResolved),
                CreateDefaultHandlerOnRejected<TNextResult>()
            );
        }

        public IPromise ThenPromiseVoid(Func<TResult, IPromise> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult>(onResolved),
                CreateDefaultHandlerOnRejected<Void>()
            );
        }

        /// <summary>
        /// The coroutine handler resolves with its own input once the coroutine finishes, so the
        /// returned promise carries the same TResult value.
        /// </summary>
        public IPromise<TResult> ThenCoroutine(Func<TResult, SE9TriedCoroutine> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult>(onResolved),
                CreateDefaultHandlerOnRejected<TResult>()
            );
        }

        public IPromise<TResult> ThenCoroutine(Func<TResult, IEnumerator> onResolved, MonoBehaviour behaviour)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult>(onResolved, behaviour),
                CreateDefaultHandlerOnRejected<TResult>()
            );
        }


        /// <summary>
        /// The coroutine gets no argument, but the previous result is still passed on after it
        /// completes.
        /// </summary>
        public IPromise<TResult> ThenCoroutine(Func<SE9TriedCoroutine> onResolved)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult>(onResolved),
                CreateDefaultHandlerOnRejected<TResult>()
            );
        }

        public IPromise<TResult> ThenCoroutine(Func<IEnumerator> onResolved, MonoBehaviour behaviour)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult>(onResolved, behaviour),
                CreateDefaultHandlerOnRejected<TResult>()
            );
        }
        #endregion

        #region Catch
        /// <summary>
        /// The resolved path passes the value through unchanged, so the callback runs only on
        /// rejection and its return value becomes the recovered result.
        /// </summary>
        public IPromise<TResult> Catch(Func<object,TResult> onRejected)
        {
            return Then
            (
                Promise<TResult>.CreateDefaultHandlerOnResolved(),
                PromiseEventHandler.Create<object, TResult>(onRejected)
            );
        }
        /// <summary>
        /// ToNormalizedErrorHandler makes errors that are not TError reject the next promise with
        /// the same error, so only matching errors are recovered.
        /// </summary>
        public IPromise<TResult> Catch<TError>(Func<TError, TResult> onRejected)
        {
            return Then
            (
                Promise<TResult>.CreateDefaultHandlerOnResolved(),

                PromiseEventHandler.Create<TError, TResult>(onRejected).ToNormalizedErrorHandler()
            );
        }

        public IPromise<TResult> Catch(Action<object, IDeferred<TResult>> onRejected)
        {
            return Then
            (
                Promise<TResult>.CreateDefaultHandlerOnResolved(),
                PromiseEventHandler.Create<object, TResult>(onRejected)
            );
        }

        public IPromise<TResult> Catch<TError>(Action<TError, IDeferred<TResult>> onRejected)
        {
            return Then
            (
                Promise<TResult>.CreateDefaultHandlerOnResolved(),

                PromiseEventHandler.Create<TError, TResult>(onRejected).ToNormalizedErrorHandler()
            );
        }

        public IPromise<TResult> CatchToPromise(Func<object, IPromise<TResult>> onRejected)
        {
            return Then(Promise<TResult>.CreateDefaultHandlerOnResolved(), PromiseEventHandler.Create<object, TResult>(onRejected));
        }
        public IPromise<TResult> CatchToPromise<TError>(Func<TError, IPromise<TResult>> onRejected)
        {
            return Then
            (
                Promise<TResult>.CreateDefaultHandlerOnResolved(),
                PromiseEventHandler.Create<TError, TResult>(onRejected).ToNormalizedErrorHandler()
            );
        }
        #endregion

        #region Finally
        /// <summary>
        /// Both branches run onSettled first. They then return an already settled promise, so the
        /// original value or error moves on unchanged. If onSettled throws, Invoke rejects with
        /// that exception instead.
        /// </summary>
        public IPromise<TResult> Finally(Action onSettled)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult,TResult>(result => {
                    onSettled();
                    return Promise<TResult>.Resolve(result);
                }),
                PromiseEventHandler.Create<object,TResult>(error => {
                    onSettled();
                    return Promise<TResult>.Reject(error);
                })
            );
        }
        /// <summary>
        /// Lets onSettled do asynchronous cleanup: the original outcome is forwarded only through
        /// ThenPromise on the deferred's promise, after onSettled has settled the deferred.
        /// </summary>
        public IPromise<TResult> Finally(Action<IDeferred> onSettled)
        {
            return Then
            (
                PromiseEventHandler.Create<TResult, TResult>(result =>
                {
                    var deferred = Promise.Defer();
                    onSettled(deferred);
                    return deferred.Promise.ThenPromise(() => Promise<TResult>.Resolve(result));
                }),
                PromiseEventHandler.Create<object, TResult>(error =>
                {
                    var deferred = Promise.Defer();
                    onSettled(deferred);
                    return deferred.Promise.ThenPromise(() => Promise<TResult>.Reject(error));
                })
            );
        }
        #endregion

        /// <summary>
        /// Single callback for both outcomes. The flag is true with the result and a null error on
        /// success, and false with default(TResult) and the error on failure.
        /// </summary>
        public void Callback(Action<bool, TResult, object> callback)
        {
            ExecuteOnResolvedWithResult(result => callback(true, result, null));
            ExecuteOnRejected(error => callback(false, default(TResult), error));
        }
        #region Callback
        public void Callback<TError>(Action<TResult> onResolved, Action<TError> onRejected)
        {
            ExecuteOnResolvedWithResult(result => onResolved(result));
            ExecuteOnRejected(error =>
            {
                // Errors of any other type are silently dropped; no callback runs for them.
                if (error is TError)
                    onRejected((TError)error);
            });
        }

        public void Callback(Action<TResult> onResolved, Action<object> onRejected)
        {
            ExecuteOnResolvedWithResult(result => onResolved(result));
            ExecuteOnRejected(error => onRejected(error));
        }
        #endregion

        #region ContinueIf, PipeError
        /// <summary>
        /// Rejects with the result value itself as the error. For example, with predicate x &gt; 0
        /// and result -1, the next promise rejects with -1.
        /// </summary>
        public IPromise<TResult> ContinueIf(Func<TResult, bool> predicate)
        {
            return Then<TResult>((result, deferred) =>
            {
                if(predicate(result))
                    deferred.Resolve(result);
                else
                    deferred.Reject(result);
            });
        }

        /// <summary>
        /// Rewrites matching errors into a new rejection value. Errors that are not TError pass on
        /// unchanged through ToNormalizedErrorHandler.
        /// </summary>
        public IPromise<TResult> PipeError<TError>(Func<TError,object> pipe)
        {
            return Catch<TError>((error, deferred) => deferred.Reject(pipe(error)));
        }

        /// <summary>
        /// Every error is rewritten by pipe, and the promise still ends rejected, now with the
        /// mapped value.
        /// </summary>
        public IPromise<TResult> PipeError(Func<object,object> pipe)
        {
            return Catch((error, deferred) => deferred.Reject(pipe(error)));
        }

        #endregion

        /// <summary>
        /// Re-settles the same outcome through UniRx's MainThreadDispatcher.Send, so that
        /// downstream listeners are dispatched to Unity's main thread.
        /// </summary>
        public IPromise<TResult> WaitMainThread()
        {
            return Promise<TResult>.Create((onResolved, onRejected) =>
            {
                this.ExecuteOnResolved(() =>
                    UniRx.MainThreadDispatcher.Send(() =>
                        onResolved(Result)
                    )
                );

                this.ExecuteOnRejected(error =>
                    UniRx.MainThreadDispatcher.Send(() =>
                        onRejected(error)
                    )
                );
            });
        }

        #region Cast, ExecuteOnResolved
        /// <summary>
        /// Boxes, then unboxes or casts to TTarget. An unboxing mismatch such as int to long throws
        /// InvalidCastException, which Invoke turns into a rejection.
        /// </summary>
        public IPromise<TTarget> Cast<TTarget>()
        {
            return Then<TTarget>(result => (TTarget)(object)result);
        }

      	public override void ExecuteOnResolved(Action nextAction)
		{
			ExecuteOnResolvedWithResult(_ => nextAction());
		}

		/// <summary>
		/// Registers or runs a resolve listener. Pending promises queue it; resolved ones run it at
		/// once with Result.
		/// </summary>
		public void ExecuteOnResolvedWithResult(Action<TResult> nextAction)
		{
			// The state check and the queueing share the lock with OnResolved. Without it, a
			// listener added while resolution is running could miss the snapshot and never run.
			lock(resolveLock)
			{
				if(State == PromiseState.Pending)
				{
					this.actionsOnResolved.Add(nextAction);
					return;
				}
			}
			// Only Pending and Resolved are handled here, so in any other state the listener is
			// neither stored nor called.
			switch(State)
			{
				case PromiseState.Pending:
					this.actionsOnResolved.Add(nextAction);
					break;
				case PromiseState.Resolved:
					nextAction(this.Result);
					break;
			}
        }
		#endregion
		#endregion

        /// <summary>
        /// Passed to the executor as its resolver. Only the first settlement counts: a later call,
        /// for example a Deferred resolved twice, is logged and its value discarded.
        /// </summary>
        private void OnResolved(TResult result)
		{
			List<Action<TResult>> actions;
			lock(resolveLock)
			{
				if(State != PromiseState.Pending)
				{
					Debug.Log("cannot resolve because state is invalid: " + State);
					return;
				}

				// Result is written before State, so a listener that sees the Resolved state
				// also sees the stored value.
				this.Result = result;
				this.State = PromiseState.Resolved;
				// The snapshot lets the callbacks run after the lock is released, so slow or
				// reentrant listeners do not hold resolveLock.
				actions = new List<Action<TResult>>(actionsOnResolved);
			}

			// After State is Resolved new listeners run directly instead of being added.
			foreach(var action in actions)
			{
				action(this.Result);
			}
        }

        /// <summary>
        /// The returned Deferred's Resolve and Reject are ready for use as soon as this returns,
        /// because the executor runs inside the constructor.
        /// </summary>
        public static IDeferred<TResult> Defer()
        {
            return new Deferred();
        }

    }
}
