using System;
using System.Collections;
using UnityEngine;

namespace EVVEVEX.Promise
{
    using EVVEVEX.Promise;

    /// <summary>
    /// Represents a helper class that creates event handlers for method chaining.
    /// </summary>
    public class PromiseEventHandler
    {
        #region Create<TSource, TNextResult>
        /// <summary>Specifies event handler.</summary>
        /// <param name="action">The action specifies event handler.</param>
        /// <typeparam name="TSource">The event handler's parameter type.</typeparam>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        public static PromiseEventHandler<TSource, TNextResult> Create<TSource, TNextResult>(Action<TSource, Action<TNextResult>, Action<object>> action)
        {
            return new PromiseEventHandler<TSource, TNextResult>(action);
        }

        /// <summary>Specifies event handler make it's own result.</summary>
        /// <param name="action">The action is to calculate TResult from TSource.</param>
        /// <typeparam name="TSource">The event handler's parameter type.</typeparam>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        public static PromiseEventHandler<TSource, TNextResult> Create<TSource, TNextResult>(Func<TSource, TNextResult> action)
        {
            return new PromiseEventHandler<TSource, TNextResult>((source, resolve, reject) =>
            {
                var result = action(source);
                resolve(result);
            });
        }

        /// <summary>Specifies event handler which settles its own deferred.</summary>
        /// <param name="action">The action which receives the deferred to settle.</param>
        /// <typeparam name="TSource">The event handler's parameter type.</typeparam>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        public static PromiseEventHandler<TSource, TNextResult> Create<TSource, TNextResult>(Action<TSource, IDeferred<TNextResult>> action)
        {
            return new PromiseEventHandler<TSource, TNextResult>((source, resolve, reject) =>
            {
                var deferred = Promise<TNextResult>.Defer();
                action(source, deferred);
                var promise = deferred.Promise;
                // Both listeners are attached to the deferred's promise; whichever state it
                // reaches forwards to the chained promise, and if the action never settles the
                // deferred, the chain stays pending.
                promise.ExecuteOnResolvedWithResult(result => resolve(result));
                promise.ExecuteOnRejected(error => reject(error));
            });
        }

        /// <summary>Specifies next promise object.</summary>
        /// <param name="action">The action is to return IPromise.</param>
        /// <typeparam name="TSource">The event handler's parameter type.</typeparam>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        public static PromiseEventHandler<TSource, TNextResult> Create<TSource, TNextResult>(Func<TSource, IPromise<TNextResult>> action)
        {
            return new PromiseEventHandler<TSource, TNextResult>((source, resolve, reject) =>
            {
                // A null promise returned by action throws a NullReferenceException here, which
                // Invoke turns into a rejection.
                var promise = action(source);
                promise.ExecuteOnResolvedWithResult(result => resolve(result));
                promise.ExecuteOnRejected(error => reject(error));
            });
        }
        #endregion

        #region Create<TSource, TNextResult> using SE9TriedCoroutine
        /// <summary>Specifies event handler using Coroutine.</summary>
        /// <param name="action">The action is for using Coroutine will return SE9TriedCoroutine.</param>
        /// <typeparam name="TSource">The event handler's parameter type.</typeparam>
        /// <returns>The event handler.</returns>
        /// <remarks>
        /// <paramref name="action"/>
        /// This method is for using SE9TriedCoroutine and passing the received
        /// value on after the coroutine has finished.
        /// </remarks>
        /// <seealso cref="SE9TriedCoroutine"/>
        public static PromiseEventHandler<TSource, TSource> Create<TSource>(Func<TSource, SE9TriedCoroutine> action)
        {
            return new PromiseEventHandler<TSource, TSource>((source, resolve, reject) =>
            {
                // The source value, not anything produced by the coroutine, is what resolves the
                // chain after the coroutine finishes.
                SE9TriedCoroutineUtility.WaitCoroutineAndCallback(
                    action(source),
                    () => resolve(source),
                    exp => reject(exp)
                );
            });
        }

        /// <summary>Overload of PromiseEventHandler.Create which runs a coroutine on a component.</summary>
        /// <param name="action">The action specifies event handler will return
        /// System.Collections.IEnumerator which can be yield return.</param>
        /// <param name="behaviour">The MonoBehaviour type component to be used as coroutine running target.</param>
        /// <typeparam name="TSource">The type of returned from the previous promise object.</typeparam>
        /// <returns>The event handler.</returns>
        public static PromiseEventHandler<TSource, TSource> Create<TSource>(Func<TSource, IEnumerator> action, MonoBehaviour behaviour)
        {
            return new PromiseEventHandler<TSource, TSource>((source, resolve, reject) =>
            {
                // The coroutine runs on the given behaviour; as with the overload above, the
                // incoming source is passed on unchanged when it completes.
                SE9TriedCoroutineUtility.WaitCoroutineAndCallback(
                    behaviour,
                    action(source),
                    () => resolve(source),
                    exp => reject(exp)
                );
            });
        }
        #endregion

        #region Create<TNextResult>
        /// <summary>A version of Create which is not used a parameter from the previous promise for method chaining.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Action<TSource, Action<TNextResult>, Action<Object>>)"/>
        public static PromiseEventHandler<Void, TNextResult> Create<TNextResult>(Action<Action<TNextResult>, Action<object>> action)
        {
            // Void-sourced overloads ignore their input, which is always the placeholder passed by
            // Void-typed promises.
            return Create<Void, TNextResult>((_, resolve, reject) => action(resolve, reject));
        }

        /// <summary>A version of Create which is not used a parameter from the previous promise and
        /// returning no parameter's promise.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Func<TSource, TNextResult>)"/>
        public static PromiseEventHandler<Void, TNextResult> Create<TNextResult>(Func<TNextResult> action)
        {
            return Create<Void, TNextResult>(_ => action());
        }

        /// <summary>A version of Create which is not used a parameter from the previous promise and
        /// can make own promise returnd.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Action<TSource, IDeferred<TNextResult>>)"/>
        public static PromiseEventHandler<Void, TNextResult> Create<TNextResult>(Action<IDeferred<TNextResult>> action)
        {
            return Create<Void, TNextResult>((_, deferred) => action(deferred));
        }

        /// <summary>A version of Create which is not used a parameter from the previous promise and
        /// returning no parameter their own promise.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <typeparam name="TNextResult">The returning parameter type for method chaining.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Func<TSource, IPromise<TNextResult>>)"/>
        public static PromiseEventHandler<Void, TNextResult> Create<TNextResult>(Func<IPromise<TNextResult>> action)
        {
            return Create<Void, TNextResult>(_ => action());
        }
        #endregion

        #region Create<TSource> using SE9TriedCoroutine
        /// <summary>A version of Create which is not used a parameter of previous promise for method chaining and
        /// is using SE9TriedCoroutine as event handler.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <typeparam name="TSource">The type of the value passed on after the coroutine.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource>(Func<TSource, SE9TriedCoroutine>)"/>
        public static PromiseEventHandler<TSource, TSource> Create<TSource>(Func<SE9TriedCoroutine> action)
        {
            // The coroutine result is ignored and the previous value, typed TSource, is forwarded
            // unchanged.
            return Create<TSource>(_ => action());
        }

        /// <summary>A version of Create which is not used a parameter of previous promise for method chaining and
        /// is using a coroutine as event handler.</summary>
        /// <param name="action">The action for using Coroutine which specifies event handler.
        /// The action will return unityengine's actual coroutine.</param>
        /// <param name="behaviour">The MonoBehaviour type component to be used as coroutine running target.</param>
        /// <typeparam name="TSource">The type of the value passed on after the coroutine.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource>(Func<TSource, System.Collections.IEnumerator>, MonoBehaviour)"/>
        public static PromiseEventHandler<TSource, TSource> Create<TSource>(Func<IEnumerator> action, MonoBehaviour behaviour)
        {
            return Create<TSource>(_ => action(), behaviour);
        }
        #endregion

        #region Create<TSource> returning no promise
        /// <summary>Specifies event handler which is not returning next promise.</summary>
        /// <param name="action">The action to be done on rensolved of next promise.</param>
        /// <typeparam name="TSource">The type of parameter which is passed from previous promise.</typeparam>
        /// <returns>An instant created for method chaining.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Action<TSource, Action<TNextResult>, Action<Object>>)"/>
        public static PromiseEventHandler<TSource, Void> Create<TSource>(Action<TSource, Action, Action<object>> action)
        {
            return new PromiseEventHandler<TSource, Void>((source, resolve, reject) =>
            {
                // The parameterless resolve is adapted to resolve with a null Void, since Void has
                // no meaningful value.
                action(
                    source,
                    () => resolve((Void)null),
                    reject
                );
            });
        }

        /// <summary>Specifies event handler which is not returning next promise.</summary>
        /// <param name="action">The action to be done on rensolved of next promise.</param>
        /// <typeparam name="TSource">Type of parameter which is passed from previous promise.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Func<TSource, TNextResult>)"/>
        public static PromiseEventHandler<TSource, Void> Create<TSource>(Action<TSource> action)
        {
            return new PromiseEventHandler<TSource, Void>((source, resolve, reject) =>
            {
                action(source);
                // resolve runs only after action returns normally; if action throws, Invoke
                // rejects instead.
                resolve((Void)null);
            });
        }

        /// <summary>Specifies event handler which is not returning next promise but can make it's own promsie
        /// which must be done on next promise.</summary>
        /// <param name="action">The action which receives the deferred to settle.</param>
        /// <typeparam name="TSource">The type of parameter which is passed from previous promise.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Action<TSource, IDeferred<TNextResult>>)"/>
        public static PromiseEventHandler<TSource, Void> Create<TSource>(Action<TSource, IDeferred> action)
        {
            return new PromiseEventHandler<TSource, Void>((source, resolve, reject) =>
            {
                // This is the non-generic deferred, so only completion matters, not any value it
                // might carry.
                var deferred = Promise.Defer();
                action(source, deferred);
                var promise = deferred.Promise;
                promise.ExecuteOnResolved(() => resolve((Void)null));
                promise.ExecuteOnRejected(error => reject(error));
            });
        }

        /// <summary>Specifies event handler which is not returning next promise but can make another promsie
        /// which must be done on next promise.</summary>
        /// <param name="action">The action to return IPromise.</param>
        /// <typeparam name="TSource">The type of parameter which is passed from previous promise.</typeparam>
        /// <returns>The event handler.</returns>
        /// <seealso cref="Create<TSource, TNextResult>(Func<TSource, IPromise<TNextResult>>)"/>
        public static PromiseEventHandler<TSource, Void> Create<TSource>(Func<TSource, IPromise> action)
        {
            return new PromiseEventHandler<TSource, Void>((source, resolve, reject) =>
            {
                var promise = action(source);
                // No promise returned: nothing to wait for (callers return null for that).
                if (promise == null) { resolve((Void)null); return; }
                // Only settlement of the returned promise is forwarded; any value it holds is
                // discarded.
                promise.ExecuteOnResolved(() => resolve((Void)null));
                promise.ExecuteOnRejected(error => reject(error));
            });
        }
        #endregion

        #region Create
        /// <summary>A version of Create which is not used a parameter from the previous promise for method chaining and
        /// resolved promise is also not returning the result to avoid confusion.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <seealso cref="Create<TSource, TNextResult>(Action<TSource, Action<TNextResult>, Action<Object>>)"/>
        public static PromiseEventHandler<Void, Void> Create(Action<Action, Action<object>> action)
        {
            return Create<Void>((_, resolve, reject) => action(resolve, reject));
        }

        /// <summary>A version of Create which is not used a parameter from the previous promise and
        /// returning no promise and returning no parameter's promise.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <seealso cref="Create<TSource, TNextResult>(Func<TSource, TNextResult>)"/>
        public static PromiseEventHandler<Void, Void> Create(Action action)
        {
            return Create<Void>((Void _) => action());
        }

        /// <summary>A version of Create which is not used a parameter from the previous promise and
        /// returning no promise and can make own promise returnd.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <seealso cref="Create<TSource, TNextResult>(Action<TSource, IDeferred<TNextResult>>)"/>
        public static PromiseEventHandler<Void, Void> Create(Action<IDeferred> action)
        {
            return Create<Void>((_, deferred) => action(deferred));
        }

        /// <summary>A version of Create which is not used a parameter from the previous promise and
        /// returning no promise and returning no parameter their own promise.</summary>
        /// <param name="action">The action of event handler.</param>
        /// <seealso cref="Create<TSource, TNextResult>(Func<TSource, IPromise<TNextResult>>)"/>
        public static PromiseEventHandler<Void, Void> Create(Func<IPromise> action)
        {
            return Create<Void>(_ => action());
        }
        #endregion
    }

    /// <summary>Event instant base class.</summary>
    /// <typeparam name="TSource">Receive value type on event.</typeparam>
    /// <typeparam name="TNextResult">Returning value for method chaining.</typeparam>
    public class PromiseEventHandler<TSource, TNextResult> : PromiseEventHandler
    {
        private Action<TSource, Action<TNextResult>, Action<object>> action;

        /// <summary>Instantiates Event object.</summary>
        /// <param name="action">The action to be invoked on the event.</param>
        public PromiseEventHandler(Action<TSource, Action<TNextResult>, Action<object>> action)
        {
            this.action = action;
        }

        /// <summary>Invokes the action. An exception thrown by the action is passed to the rejector.</summary>
        /// <param name="source">Received parameter.</param>
        /// <param name="resolve">Resolver of this promise.</param>
        /// <param name="reject">Rejector of this promise.</param>
        public void Invoke(TSource source, Action<TNextResult> resolve, Action<object> reject)
        {
            try
            {
                // Exceptions thrown synchronously by the action become rejections; exceptions
                // thrown later from asynchronous callbacks are not caught here.
                action(source, resolve, reject);
            }
            catch (System.Exception ex)
            {
                // If action has already resolved before throwing, this reject is ignored by the
                // promise's single-settlement check.
                reject(ex);
            }
        }

        /// <summary>Convert to rejector as accepts only TSource errors.</summary>
        /// <returns>A event instant object which handles TSource errors only. Other errors are passed on as rejections.</returns>
        public PromiseEventHandler<object, TNextResult> ToNormalizedErrorHandler()
        {
            return new PromiseEventHandler<object, TNextResult>((error, resolve, reject) =>
            {
                // Only errors assignable to TSource reach the typed handler; a null error fails
                // the is test and is forwarded as a rejection.
                if (error is TSource)
                    action((TSource)error, resolve, reject);
                else
                    reject(error);
            });
        }
    }
}
