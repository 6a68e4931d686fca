/*
 * Defines the exceptions for requests that retry on communication errors: an abstract base that
 * takes the message, and three subclasses that each pass a fixed one, so a single catch of
 * RetriableRequestError covers all three.
 */
using System;



/// <summary>
/// 通信のエラー時にリトライする機能を持つリクエストの、リトライを中止したときの例外クラスです。
/// </summary>
public class RetriableRequestCancelledError : RetriableRequestError
{
	public RetriableRequestCancelledError()
		: base("Cancelled")
	{
	}
}

/// <summary>
/// 通信のエラー時にリトライする機能を持つリクエストの、リトライ限界に達したときの例外クラスです。
/// </summary>
public class RetriableRequestRetryLimitExceededError : RetriableRequestError
{
	public RetriableRequestRetryLimitExceededError()
		: base("Retry limit exceeded")
	{
	}
}

/// <summary>
/// 通信のエラー時にリトライする機能を持つリクエストの、基底となるベース例外クラスです。
/// </summary>
public abstract class RetriableRequestError : Exception
{
	public RetriableRequestError(string message)
		: base(message)
	{
	}
}

/// <summary>
/// APIのレスポンスのエラー時に、再度リトライするかどうかの判定をユーザーに確認するための仮の例外クラスです。
/// </summary>
public class RetriableRequestErrorToRetry : RetriableRequestError
{
	public RetriableRequestErrorToRetry()
		: base("Should Retry")
	{
	}
}
