using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace EVVEVEX.Promise{
    /// <summary>
    /// Non-generic promise: settles once, to Resolved or Rejected. Handlers queued while Pending
    /// run in the order they were added when it settles. Handlers added after it settles run at
    /// once, on the caller's stack.
    /// </summary>
    public class Promise : IPromise{

		public delegate void CallbackAction(Action onResolved, Action<object> onRejected);
		public delegate IPromise IfContext(Func<IPromise> then = null, Func<IPromise> orElse = null);
		public delegate IPromise<TNextResult> IfContext<TNextResult>(Func<IPromise<TNextResult>> then = null, Func<IPromise<TNextResult>> orElse = null);

		private List<Action> actionsOnResolved = new List<Action>();
		private List<Action<object>> actionsOnRejected = new List<Action<object>>();
		protected readonly object resolveLock = new object();
		protected bool errorHandled = false;

		protected Promise()
		{
		}

		/// <summary>
		/// The executor runs synchronously inside the constructor, so a promise whose executor
		/// calls resolve right away is already Resolved when Create returns. A throw from the
		/// executor rejects the promise instead of escaping, unless it was already settled.
		/// </summary>
		protected Promise(CallbackAction action)
		{
			if (action == null) {
                throw new System.ArgumentNullException("action");
            }

			State = PromiseState.Pending;

			try
			{
				action(OnResolved, OnRejected);
			}
			catch (System.Exception ex)
			{
				this.OnRejected(ex);
			}
		}

		public PromiseState State { get; protected set; }
        public object Error { get; protected set; }

		/// <summary>
		/// Runs on the garbage collector's finalizer thread. It logs only exception errors that no
		/// ExecuteOnRejected call ever saw; a non-exception error is never logged here.
		/// </summary>
		~Promise() {
            if (this.Error is System.Exception && !errorHandled) {
                Debug.LogException(this.Error as System.Exception);
            }
        }
		public static IPromise Create(CallbackAction action) 
        {
            return new Promise(action);
        }

		public static IPromise<TResult> Create<TResult>(Promise<TResult>.CallbackAction action)
        {
            return Promise<TResult>.Create(action);
        }

		public static IPromise FromCoroutine(Func<IEnumerator> coroutine, MonoBehaviour behaviour)
		{
			return Empty.ThenCoroutine(coroutine, behaviour);
		}

		public static IPromise FromCoroutine(Func<SE9TriedCoroutine> coroutine)
		{
			return Empty.ThenCoroutine(coroutine);
		}

		public static IPromise WaitUntil(Func<bool> condition)
		{
			return Promise.Create((onResolved, onRejected) =>
			{
				MainThreadDispatcher.StartCoroutine(
					WaitUntilCoroutine(
						condition,
						() => onResolved(),
						(ex) => onRejected(ex)
					)
				);
			});
		}

		/// <summary>
		/// A throw from the condition reports the error once and stops the loop, so the condition
		/// is not polled again.
		/// </summary>
		private static IEnumerator WaitUntilCoroutine(Func<bool> condition, Action callback, Action<System.Exception> onException)
		{
			for (;;)
			{
				try {
					// The condition is checked before the first yield, so a condition that is
					// already true resolves within the same call to StartCoroutine.
					if (condition()) break;
				}
				catch (System.Exception ex)
				{
					onException(ex);
					yield break;
				}

				yield return null;
			}

			// Only reached after the condition returned true. It resolves the promise.
			callback();
		}

		/// <summary>
        /// Represents an empty task that resolves immediately after its instantiation.
        /// It is implemented as Resolve().
        /// </summary>
        public static IPromise Empty {
			get {
				// A new promise on every access, not a shared instance.
				return Resolve();
			}
		}

        /// <summary>
        /// Represents a task that will never resolve nor reject. 
        /// </summary>
        public static IPromise NeverEnd {
			get {
				// The executor never calls either callback, so handlers chained onto this are kept
				// and never run.
				return Promise.Create((resolve, reject) => {});
			}
		}

		#region Resolved Promise

		/// <summary>
        /// Creates an already-resolved promise. It is logically equivalent to a task that finished successfully.
        /// </summary>
        public static IPromise Resolve() {
			return new Promise((resolve, reject) => {
				resolve();
			});
		}

        /// <summary>
        /// Creates an already-resolved promise. It is logically equivalent to a task that finished successfully.
        /// </summary>
        public static IPromise<TResult> Resolve<TResult>(TResult result) {
            return Promise<TResult>.Resolve(result);
        }

		#endregion

		#region Rejected Promise

		/// <summary>
        /// Creates an already-rejected promise. It is logically equivalent to a task that finished unsuccessfully.
        /// </summary>
        public static IPromise Reject(object error) {
			return new Promise((resolve, reject) =>{
				reject(error);
			});
		}

        /// <summary>
        /// Creates an already-rejected promise. It is logically equivalent to a task that finished unsuccessfully.
        /// </summary>
        public static IPromise<TResult> Reject<TResult>(object error) {
            return Promise<TResult>.Reject(error);
        }

		#endregion

		#region Collect results

		/// <summary>
        /// A specialized version of Promise.All() that returns a list of results.
        /// </summary>
        public static IPromise<object[]> CollectAllResults(params IPromise[] promises)
        {
            return Promise.All(promises);
        }

        /// <summary>
        /// A specialized version of Promise.All() that returns a list of results.
        /// </summary>
        public static IPromise<object[]> All(params IPromise[] promises)
        {
            // With no inputs no handler would ever fire, so return an already-resolved empty array
            // instead of waiting forever.
            if (promises.Length == 0) {
				return Promise.Resolve<object[]>(new object[0]);
			}

            // Results keep input order, not completion order. results[i] belongs to promises[i].
            return Promise<object[]>.Create((resolve, reject) => {
				int totalNum = promises.Length;
				int doneNum = 0;
				object[] results = new object[totalNum];

				object error = null;
				for (int i = 0; i < promises.Length; i++)
				{
					var fixedI = i;
					var promise = promises[i];

                    promise
						.Then (() => {
							// Promises that carry no result leave null in their slot.
							results[fixedI] = (promise is IPromiseWithResult ? (promise as IPromiseWithResult).Result : null);
							// These increments are not synchronised. The count is only reliable
							// when all inputs settle on one thread.
							doneNum += 1;
							if (doneNum >= totalNum)
							{
								// For example, with 3 inputs, the third resolution brings doneNum
								// to 3 and resolves with all three slots filled.
								resolve(results);
							}
						})
						.Catch(_error =>
						{
							// Only the first rejection is passed on. Later rejections are dropped,
							// and so is a rejection whose error is null, since error stays null.
							if (error != null) return;
							error = _error;
							reject(error);
						});
				}
			});
        }

		/// <summary>
        /// Make a new promise that will complete only when all of the input promises are settled.
        /// The returned promise will always be resolved as long as its input is an array (even containing zero items).
        /// 
        /// This clould be useful when you need to wait for a group of promises to complete regardless of their outcome.
        /// </summary>
        public static IPromise<IPromise[]> ResolveWhenAllSettled(
            params IPromise[] promises
        )
        {
            return Promise.AllSettled(promises);
        }

        /// <summary>
        /// Make a new promise that will complete only when all of the input promises are settled.
        /// The returned promise will always be resolved as long as its input is an array (even containing zero items).
        /// 
        /// This clould be useful when you need to wait for a group of promises to complete regardless of their outcome.
        /// </summary>
        public static IPromise<IPromise[]> AllSettled(
            params IPromise[] promises
        )
        {
            // Same reason as in All: with zero inputs nothing would settle, so resolve at once.
            if (promises.Length == 0) {
                return Promise.Resolve<IPromise[]>(new IPromise[0]);
            }

            return Promise<IPromise[]>.Create((resolve, reject) => {
                int totalNum = promises.Length;
                int doneNum = 0;

                for (int i = 0; i < promises.Length; i++)
                {
                    var promise = promises[i];
                    // Finally runs on both outcomes, so every input counts toward doneNum whether
                    // it succeeded or failed.
                    promise.Finally(() =>
                    {
                        doneNum++;
                        if (doneNum >= totalNum) {
                            // Resolves with the input array itself. Callers read each promise's
                            // State and Error to see how it ended.
                            resolve(promises);
                        }
                    });
                }
            });
        }

		#endregion

		#region Conditional API

		/// <summary>
        /// Creates a conditional construct. Add Then() or Otherwise().
        /// </summary>
        public static IfContext If(bool condition)
        {
            // The condition is captured when If is called, not when the returned delegate is
            // invoked.
            return (then, orElse) =>
            {
                if (condition) {
                    if (then != null) {
                        return then();
                    }
                }
                else {
                    if (orElse != null) {
                        return orElse();
                    }
                }
                // A missing branch yields an already-resolved promise, so the chain keeps going.
                return Promise.Resolve();
            };
        }

        /// <summary>
        /// Creates a conditional construct. Add Then() or Otherwise().
        /// </summary>
        public static IfContext<TNextResult> If<TNextResult>(bool condition)
        {
            return (then, orElse) =>
            {
                if (condition) {
                    if (then != null) {
                        return then();
                    }
                }
                else {
                    if (orElse != null) {
                        return orElse();
                    }
                }
                // A missing branch resolves with default(TNextResult), which is null for reference
                // types.
                return Promise.Resolve<TNextResult>(default(TNextResult));
            };
        }

		#endregion

		/// <summary>
        /// Creates a handler that passes the result on unchanged.
        /// Used internaly.
        /// </summary>
        public static PromiseEventHandler<Void, Void> CreateDefaultHandlerOnResolved()
        {
            return PromiseEventHandler.Create(
                (Void result, Action<Void> resolve, Action<object> reject) => {
                    resolve(result);
                }
            );
        }

        /// <summary>
        /// Creates a handler that passes the error on unchanged.
        /// Used internaly.
        /// </summary>
        public static PromiseEventHandler<object, TNextResult> CreateDefaultHandlerOnRejected<TNextResult>()
        {
            return PromiseEventHandler.Create(
                (object error, Action<TNextResult> resolve, Action<object> reject) =>
                {
                    reject(error);
                }
            );
        }

		#region Wait

		public IEnumerator Wait()
		{
			// Polls once per frame. Yield this from a coroutine. It finishes on either outcome and
			// never throws the error.
			while (State == PromiseState.Pending)
			{
				yield return null;
			}
		}

		public IPromise WaitMainThread()
		{
			return Promise.Create((onResolved, onRejected) =>
			{
				// MainThreadDispatcher.Send posts the callback to the main thread, so the returned
				// promise settles there even when this one settled on a worker thread.
				ExecuteOnResolved(() => MainThreadDispatcher.Send(onResolved));

				ExecuteOnRejected((error) => MainThreadDispatcher.Send(() => onRejected(error)));
			});
		}

		#endregion

		#region Chain onResolved and onRejected handlers

		public IPromise Then(PromiseEventHandler<Void, Void> onResolved, PromiseEventHandler<object, Void> onRejected)
		{
			if (onResolved == null)
            {
                throw new System.ArgumentNullException("onResolved");
            }
            if (onRejected == null)
            {
                throw new System.ArgumentNullException("onRejected");
            }

			// Captures the source so the executor below attaches handlers to it and not to the new
			// promise.
			var promise = this;

			return Create((resolve, reject) =>
			{
                promise.ExecuteOnResolved(() =>
                {
                    try
                    {
                        // The handler gets null as its input value because a non-generic promise
                        // has no result. Its Void output is dropped.
                        onResolved.Invoke(null, (Void _) => resolve(), reject);
                    }
                    catch (System.Exception error)
                    {
                        reject(error);
                    }
                });

                // The rejection handler settles the new promise. If it calls resolve, the error is
                // recovered and the chain continues as success.
                promise.ExecuteOnRejected((error) =>
                {
                    try
                    {
                        onRejected.Invoke(error, (Void _) => resolve(), reject);
                    }
                    catch (System.Exception err)
                    {
                        reject(err);
                    }
                });
            });
		}

		public IPromise<TNextResult> Then<TNextResult>(PromiseEventHandler<Void, TNextResult> onResolved, PromiseEventHandler<object, TNextResult> onRejected)
		{
			if (onResolved == null)
            {
                throw new System.ArgumentNullException("onResolved");
            }
            if (onRejected == null)
            {
                throw new System.ArgumentNullException("onRejected");
            }

			var promise = this;

			return Promise<TNextResult>.Create((resolve, reject) =>
			{
                promise.ExecuteOnResolved(() =>
                {
                    try
                    {
                        // onResolved decides the TNextResult passed on. A throw from it becomes a
                        // rejection of the new promise.
                        onResolved.Invoke(null, resolve, reject);
                    }
                    catch (System.Exception error)
                    {
                        reject(error);
                    }
                });

                promise.ExecuteOnRejected((error) =>
                {
                    try
                    {
                        onRejected.Invoke(error, resolve, reject);
                    }
                    catch (System.Exception err)
                    {
                        reject(err);
                    }
                });
            });
		}

        /// <summary>
        /// Adds handlers that will be called when this promise is resolved.
        /// Returns a new promise chained from this promise which will resolve with the return value of provided callback.
        /// </summary>
        public IPromise<TNextResult> Then<TNextResult>(Func<TNextResult> onResolved)
        {
            return Then(
                PromiseEventHandler.Create(onResolved),
                CreateDefaultHandlerOnRejected<TNextResult>()
            );
        }

		/// <summary>
        /// Adds handlers that will be called when this promise is resolved.
        /// A native IPromise object is returned that will resolve after current one.
        /// </summary>
        public IPromise Then(Action onResolved)
        {
            return Then(PromiseEventHandler.Create(onResolved), CreateDefaultHandlerOnRejected<Void>());
        }

        /// <summary>
        /// Adds handlers that will be called when this promise is resolved.
        /// A native IPromise object is returned that will resolve after current one.
        /// </summary>
        public IPromise Then(Action<IDeferred> onResolved)
        {
            return Then(PromiseEventHandler.Create(onResolved), CreateDefaultHandlerOnRejected<Void>());
        }

        /// <summary>
        /// Adds handlers that will be called when this promise is resolved.
        /// A native IPromise object is returned that will resolve after current one.
        /// </summary>
        public IPromise<TNextResult> Then<TNextResult>(Action<IDeferred<TNextResult>> onResolved)
        {
            return Then(PromiseEventHandler.Create(onResolved), CreateDefaultHandlerOnRejected<TNextResult>());
        }

		/// <summary>
        /// Adds handlers that will be called when this promise is resolved.
        /// 
        /// A native IPromise object is returned that will resolve after the returned promise from onResolved callback.
        /// </summary>
        public IPromise<TNextResult> ThenPromise<TNextResult>(Func<IPromise<TNextResult>> onResolved)
        {
            return Then(PromiseEventHandler.Create(onResolved), CreateDefaultHandlerOnRejected<TNextResult>());
        }

        /// <summary>
        /// Adds handlers that will be called when this promise is resolved.
        /// 
        /// A native IPromise object is returned that will resolve after the returned promise from onResolved callback.
        /// </summary>
        public IPromise ThenPromiseVoid(Func<IPromise> onResolved)
        {
            return Then(PromiseEventHandler.Create(onResolved), CreateDefaultHandlerOnRejected<Void>());
        }

		/// <summary>
        /// Adds a handler that runs as a C# coroutine, i.e., if you're not
        /// entirely sure what this method means, just use a callback.
        /// 
        /// A native IPromise object is returned that will resolve after the coroutine from onResolved callback.
        /// </summary>
        public IPromise ThenCoroutine(Func<SE9TriedCoroutine> onResolved)
        {
            // Create is called with Void explicitly because the overload cannot be inferred from
            // the handler alone.
            return Then(PromiseEventHandler.Create<Void>(onResolved), CreateDefaultHandlerOnRejected<Void>());
        }

        /// <summary>
        /// Adds a handler that runs as a C# coroutine, i.e., if you're not
        /// entirely sure what this method means, just use a callback. Specifically,
        /// the behaviour passed as an argument here can be used to start UnityEngine
        /// coroutines on.
        /// 
        /// A native IPromise object is returned that will resolve after the coroutine from onResolved callback.
        /// </summary>
        public IPromise ThenCoroutine(Func<IEnumerator> onResolved, MonoBehaviour behaviour)
        {
            return Then(PromiseEventHandler.Create<Void>(onResolved, behaviour), CreateDefaultHandlerOnRejected<Void>());
        }

		#endregion

		#region Chain onRejected handlers

		/// <summary>
        /// Adds a handler for when this promise is rejected.
        /// A native IPromise object is returned that will resolve after current one.
        /// </summary>
        public IPromise Catch(Action<object> onRejected)
        {
            return Then(CreateDefaultHandlerOnResolved(), PromiseEventHandler.Create(onRejected));
        }

        /// <summary>
        /// Adds a handler for when this promise is rejected.
        /// A native IPromise object is returned that will resolve after current one.
        /// </summary>
        public IPromise Catch<TError>(Action<TError> onRejected)
        {
            // ToNormalizedErrorHandler adapts a typed TError handler to the object error slot that
            // Then expects.
            return Then(CreateDefaultHandlerOnResolved(), PromiseEventHandler.Create(onRejected).ToNormalizedErrorHandler());
        }

        /// <summary>
        /// Adds a handler for when this promise is rejected.
        /// A native IPromise object is returned that will resolve after current one.
        /// </summary>
        public IPromise Catch(Action<object, IDeferred> onRejected)
        {
            return Then(CreateDefaultHandlerOnResolved(), PromiseEventHandler.Create(onRejected));
        }

        /// <summary>
        /// Adds a handler for when this promise is rejected.
        /// A native IPromise object is returned that will resolve after current one.
        /// </summary>
        public IPromise Catch<TError>(Action<TError, IDeferred> onRejected)
        {
            return Then(CreateDefaultHandlerOnResolved(), PromiseEventHandler.Create(onRejected).ToNormalizedErrorHandler());
        }

		/// <summary>
        /// Adds a handler for when this promise is rejected.
        /// 
        /// A native IPromise object is returned that will resolve after the promise returned from the provided callback is resolved.
        /// </summary>
        public IPromise CatchToPromise(Func<object, IPromise> onRejected)
        {
            return Then(CreateDefaultHandlerOnResolved(), PromiseEventHandler.Create(onRejected));
        }

        /// <summary>
        /// Adds a handler for when this promise is rejected.
        /// 
        /// A native IPromise object is returned that will resolve after the promise returned from the provided callback is resolved.
        /// </summary>
        public IPromise CatchToPromise<TError>(Func<TError, IPromise> onRejected)
        {
            return Then(CreateDefaultHandlerOnResolved(), PromiseEventHandler.Create(onRejected).ToNormalizedErrorHandler());
        }

		/// <summary>
        /// Completely ignores errors that are of type `TError`.
        /// </summary>
        public IPromise Ignore<TError>()
        {
            // Swallows errors of type TError so the returned promise resolves.
            return Catch<TError>(_ => {});
        }

		#endregion

		/// <summary>
        /// Adds a handler that will be called when either this promise is resolved or rejected.
        /// </summary>
        public IPromise Finally(Action onSettled)
        {
            return Then(
                PromiseEventHandler.Create(() => { onSettled(); return Promise.Resolve(); }),
                PromiseEventHandler.Create((object error) => { onSettled(); return Promise.Reject(error); })
            );
        }

        /// <summary>
        /// Adds a handler that will be called when either this promise is resolved or rejected.
        /// </summary>
        public IPromise Finally(Action<IDeferred> onSettled)
        {
            return Then(
                PromiseEventHandler.Create((IDeferred deferred) => onSettled(deferred)),
                PromiseEventHandler.Create((object error, IDeferred deferred) => onSettled(deferred))
            );
        }

		/// <summary>
        /// To be used when absolutely need to mark this promise as done, so that uncaught exceptions won't bubble up.
        /// </summary>
        public void Callback(Action onResolved, Action<object> onRejected)
        {
            // Attaches handlers directly with no new promise. A throw from a callback goes to
            // whoever settles this promise.
            ExecuteOnResolved(() =>
            {
                onResolved();
            });

            ExecuteOnRejected((object error) =>
            {
                onRejected(error);
            });
        }

		/// <summary>
        /// To be used when absolutely need to mark this promise as done, so that uncaught exceptions won't bubble up.
        /// </summary>
        public void Callback<TError>(Action onResolved, Action<TError> onRejected)
        {
            ExecuteOnResolved(() =>
            {
                onResolved();
            });

            ExecuteOnRejected((object error) =>
            {
                // Errors that are not a TError are dropped without a call. They still count as
                // handled, so the finalizer will not log them.
                if (error is TError) {
                    onRejected((TError)error);
                }
            });
        }

        /// <summary>
        /// To be used when absolutely need to mark this promise as done, so that uncaught exceptions won't bubble up.
        /// </summary>
        public void Callback(Action<bool, object> callback)
        {
            ExecuteOnResolved(() =>
            {
                callback(true, null);
            });

            ExecuteOnRejected((object error) =>
            {
                callback(false, error);
            });
        }

		#region Error passthrough semantics

		/// <summary>
        /// When this promise is rejected, the callback is invoked and whatever the return value of
        /// the error transformer callbck will be used to reject the returned promise.
        /// </summary>
        public IPromise PipeError<TError>(Func<TError, object> pipe)
        {
            return Catch<TError>((TError error, IDeferred deferred) =>
            {
                deferred.Reject(pipe(error));
            });
        }

        /// <summary>
        /// When this promise is rejected, the callback is invoked and whatever the return value of
        /// the error transformer callbck will be used to reject the returned promise.
        /// </summary>
        public IPromise PipeError(Func<object, object> pipe)
        {
            return Catch((object error, IDeferred deferred) =>
            {
                deferred.Reject(pipe(error));
            });
        }

		#endregion

		#region Async API

		/// <summary>
		/// Nothing happens when Rejected. The rejection side is handled only by ExecuteOnRejected.
		/// </summary>
		public virtual void ExecuteOnResolved(Action nextAction)
		{
			lock (resolveLock)
			{
				if (State == PromiseState.Pending)
				{
					actionsOnResolved.Add(nextAction);
					return;
				}
			}
			switch (State)
			{
			case PromiseState.Pending:
				actionsOnResolved.Add(nextAction);
				break;

			case PromiseState.Resolved:
				nextAction();
				break;
			}
		}

		public void ExecuteOnRejected(Action<object> nextAction)
		{
			lock (resolveLock)
			{
				if (State == PromiseState.Pending)
				{
					actionsOnRejected.Add(nextAction);
					errorHandled = true;
					return;
				}
			}
			switch (State)
			{
			case PromiseState.Pending:
				actionsOnRejected.Add(nextAction);
				break;

			case PromiseState.Resolved:

				break;

			case PromiseState.Rejected:
				nextAction(Error);
				break;
			}
			// Set even when the promise is already Resolved. Attaching any rejection handler stops
			// the finalizer from logging the error.
			errorHandled = true;
		}

		#endregion

		private void OnResolved()
		{
			// A second resolve or reject is ignored, which is what keeps each promise settled at
			// most once.
			lock (resolveLock)
			{
				if (State != PromiseState.Pending)
				{
					Debug.Log("cannot resolve because state is invalid: " + State);
					return;
				}

				State = PromiseState.Resolved;
			}

			// Reading Count on every pass means handlers added during this loop also run. The
			// queued lists are never cleared, so they keep their delegates alive.
			for (var i = 0; i < actionsOnResolved.Count; i++)
			{
				actionsOnResolved[i]();
			}
		}

		protected void OnRejected(object error)
		{
			lock (resolveLock)
			{
				if (State != PromiseState.Pending)
				{
					Debug.Log("cannot reject because state is invalid: " + State);
                    // A late rejection is otherwise lost, so an exception error is logged here rather
                    // than dropped without a trace.
                    if (error is System.Exception)
                    {
                        Debug.LogException((System.Exception)error);
                    }
					return;
				}

				// State is set before the handlers run, so a handler that attaches more handlers gets
				// them run at once instead of queued.
				State = PromiseState.Rejected;
				Error = error;
			}

			for (var i = 0; i < actionsOnRejected.Count; i++)
			{
				actionsOnRejected[i](error);
			}
		}

		public class Deferred : IDeferred
        {
            public Deferred()
            {
                // The executor runs during construction, so Resolve and Reject are assigned before
                // the constructor returns.
                Promise = new Promise((resolve, reject) =>
                {
                    Resolve = resolve;
                    Reject = reject;
                });
            }

            public IPromise Promise { get; protected set; }

            public System.Action Resolve { get; protected set; }

            public System.Action<object> Reject { get; protected set; }

			public void OnSuccess()
			{
				Resolve();
			}

			public void OnFailure(object error)
			{
				Reject(error);
			}
        }

		public static IDeferred Defer()
        {
            return new Promise.Deferred();
        }

		#region Defer<TResult>()

		public static IDeferred<TResult> Defer<TResult>()
        {
            return Promise<TResult>.Defer();
        }

		#endregion
    }
}
