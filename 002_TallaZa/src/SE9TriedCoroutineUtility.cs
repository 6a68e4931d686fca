/*
 * Runs a Unity coroutine so that exceptions thrown while stepping it are caught and recorded
 * instead of escaping. The constructor starts a driver iterator on the given MonoBehaviour. The
 * driver calls MoveNext inside try/catch and passes yielded values on. When the routine yields
 * another wrapper, the driver waits for it and takes over any exception that wrapper left
 * unhandled. Outcomes are reported through State, OnFinished and OnException, and the static
 * helper attaches callbacks or fires them at once if the wrapper has already ended.
 */
using System;
using System.Collections;
using UnityEngine;

public class SE9TriedCoroutine
{
    public event Action OnFinished
    {
        add
        {
            onFinished += value;
        }
        remove
        {
            onFinished -= value;
        }
    }

    public event Action<Exception> OnException
    {
        add
        {
            onException += value;
        }
        remove
        {
            onException -= value;
        }
    }

    public SE9TriedCoroutineState State
    {
        get; private set;
    }

    public Exception ThrownException
    {
        get; private set;
    }

    public SE9TriedCoroutine(MonoBehaviour executor, IEnumerator routine, Action<Exception> onException)
    {
        this.State = SE9TriedCoroutineState.Running;
        this.onException += onException;
        // Unity runs the driver at once up to its first yield, so State may already be Finished or
        // ExceptionThrown when the constructor returns; this is why the helper below switches on
        // State.
        coroutine = executor.StartCoroutine(this.Run(routine));
    }

    /// <summary>
    /// An exception no callback handled is logged only when the garbage collector finalizes this
    /// object, so the log entry can appear long after the failure.
    /// </summary>
    ~SE9TriedCoroutine()
    {
        if (ThrownException != null && !exceptionCaught)
        {
            Debug.LogException(ThrownException);
        }
    }

    private IEnumerator Run(IEnumerator routine)
    {
        while (true)
        {
            var successfullyMoved = false;

            try
            {
                // Only MoveNext sits inside the try, because C# does not allow yield return inside
                // a try block that has a catch clause.
                successfullyMoved = routine.MoveNext();
            }
            // Return if exception is found.
            catch (Exception e)
            {
                HandleException(e);
                yield break;
            }

            if (!successfullyMoved)
            {
                this.State = SE9TriedCoroutineState.Finished;

                if (this.onFinished != null)
                {
                    this.onFinished();
                }

                yield break;
            }

            var current = routine.Current;

            // Wait for a child coroutine, e.g. one started by WaitCoroutineAndCallback()
            if (current is SE9TriedCoroutine)
            {
                var waitTarget = (SE9TriedCoroutine) current;
                // Yielding the child's Unity Coroutine suspends this driver until the child's Run
                // ends, whether it finished or stopped on an exception.
                yield return waitTarget.coroutine;

                // Returns when child coroutine throws exception and not caught
                if (waitTarget.ThrownException != null && !waitTarget.exceptionCaught)
                {
                    this.HandleException(waitTarget.ThrownException);
                    waitTarget.exceptionCaught = true;
                    yield break;
                }
            }
            // Pass through any other yielded value
            else
            {
                yield return current;
            }
        }
    }

    public Coroutine Wait()
    {
        return this.coroutine;
    }

    public void MarkAsExceptionCaught()
    {
        this.exceptionCaught = true;
    }

    private void HandleException(Exception exp)
    {
        this.State = SE9TriedCoroutineState.ExceptionThrown;
        this.ThrownException = exp;

        // If execption is thrown and there's onException callback, call the callback
        if (this.onException != null)
        {
            try
            {
                this.onException(exp);
                // This is set only after the callback returns normally; if the callback throws,
                // its exception replaces the original and stays unhandled for the finalizer to
                // log.
                this.exceptionCaught = true;
            }
            // and handle if callback has also thrown exception
            catch (Exception newExp)
            {
                this.ThrownException = newExp;
            }
        }
    }

    private Coroutine coroutine;
    private bool exceptionCaught = false;

    private Action onFinished;
    private Action<Exception> onException;
}

public static class SE9TriedCoroutineUtility
{
    public static SE9TriedCoroutine WaitCoroutineAndCallback(MonoBehaviour executorBehaviour, IEnumerator routine, Action onSuccess, Action<Exception> onException)
    {
        // null is passed for the constructor's handler so that both callbacks are attached only
        // through the State switch of the overload below.
        return WaitCoroutineAndCallback(new SE9TriedCoroutine(executorBehaviour, routine, null), onSuccess, onException);
    }

    public static SE9TriedCoroutine WaitCoroutineAndCallback(SE9TriedCoroutine coroutine, Action onSuccess, Action<Exception> onException)
    {
        // A running wrapper gets the callbacks as event handlers, and an ended wrapper has the
        // matching callback invoked right away. If onException throws here, the exception reaches
        // the caller and the wrapper is not marked caught.
        switch (coroutine.State)
        {
            case SE9TriedCoroutineState.Running:
                coroutine.OnException += onException;
                coroutine.OnFinished += onSuccess;
                break; 
            case SE9TriedCoroutineState.ExceptionThrown:
                if (onException != null)
                {
                    onException(coroutine.ThrownException);
                    coroutine.MarkAsExceptionCaught();
                }
                break;
            case SE9TriedCoroutineState.Finished:
                if (onSuccess != null)
                {
                    onSuccess();
                }
                break;
        }

        return coroutine;
    }
}
