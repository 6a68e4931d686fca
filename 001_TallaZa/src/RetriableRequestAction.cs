/*
 * Base for request actions that are stored as rows of retriable_request_actions, with the subclass
 * chosen by the type column, and that resend their request until it succeeds, is cancelled or runs
 * out of retries. Execute requires the action to be in its context's set. It runs the one-time
 * first-request hook and optional save, then chains SendRequest with handlers that raise the
 * Succeeded, Cancelled or RetryLimitExceeded events. For a retryable error it waits with a growing
 * delay and calls Execute again. Subclass data lives in the extra_data JSON string, read and
 * written through a lazily parsed dictionary that is serialized back only on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using TallaZa.Data.SQLite;
using TallaZa.Data;

using MiniJSON;
using EVVEVEX.Promise;
using TallaZa.CodeGenerator;

[Table("retriable_request_actions", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(RetriableRequestAction.MappedFieldAccessorProvider))]
public abstract class RetriableRequestAction : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<TallaZa.Data.GameContext>
{
	[Column("id"), PrimaryKey]
	protected int? _id;
	public virtual int Id {
		get { if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value; }
		set
		{
			 _id = value; }
	}
    public bool IdAssigned {
        get { return _id.HasValue;
		}
    }
    
	/// <summary>
	/// Each SingleTableInheritance entry pairs a type value with the subclass built for rows that
	/// hold it.
	/// </summary>
	[Column("type"), SingleTableInheritance(retriable_request_actions_type.CompleteInviteSuccessAction, typeof(LSCompleteInviteSuccessAction)), SingleTableInheritance(retriable_request_actions_type.FeedHarapekoExchangeAction, typeof(LSFeedHarapekoExchangeAction)), SingleTableInheritance(retriable_request_actions_type.FeedHarapekoAction, typeof(LSFeedHarapekoAction)), SingleTableInheritance(retriable_request_actions_type.CompleteCompensation, typeof(LSCompleteCompensationAction)), SingleTableInheritance(retriable_request_actions_type.CompleteSaveInvitationMessageAction, typeof(LSCompleteSaveInvitationMessageAction)), SingleTableInheritance(retriable_request_actions_type.ReceivePresent, typeof(LSReceivePresentAction))]
	protected retriable_request_actions_type _type;
	public retriable_request_actions_type Type {
		get { return _type; }
		// Raises PropertyChanged only when the value actually changes; subclasses set it once
		// through the protected constructor.
		protected set {
			if (value == _type)
				return;
			
			_type = value;
			OnPropertyChanged("Type");
		}
	}
	
	protected void OnPropertyChanged(string propName)
	{
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
	}

	[Column("extra_data")]
	protected string _extraData;

	public TallaZa.Data.GameContext Context { get; set; }

	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (object.ReferenceEquals(this, obj))
			return true;
		// Only an instance of the same runtime type can match.
		if (obj.GetType () != GetType ())
			return false;
		RetriableRequestAction casted = (RetriableRequestAction)obj;
		return _id == casted._id && _type == casted._type && _extraData == casted._extraData;
	}

	public override int GetHashCode ()
	{
		return _id.GetHashCode() ^
			_type.GetHashCode() ^
			(_extraData != null ? _extraData.GetHashCode () : 0);
	}

	public override string ToString ()
	{
		return string.Format ("[RetriableRequestAction: " +
			" _id={0}" +
			", _type={1}" +
			", _extraData={2}" +
			"]", _id, _type, _extraData);
	}
	
	/// <summary>
	/// Starts every action with an empty JSON object, so the first parse of ExtraData yields an
	/// empty dictionary rather than null.
	/// </summary>
	private RetriableRequestAction()
	{
		ExtraData = "{}";
	}

	protected RetriableRequestAction(retriable_request_actions_type type) : this()
	{
		Type = type;
	}
	
	/// <summary>
	/// Not a mapped column, so a row loaded from storage starts with it false. Once set, it keeps
	/// BeforeFirstRequest and the save from running again when Execute calls itself for a retry.
	/// </summary>
	public bool OnceRequested {
		get { return _onceRequested; }
		set {
			if (value == _onceRequested)
				return;
			
			_onceRequested = value;
			OnPropertyChanged("OnceRequested");
		}
	}
	
	/// <summary>
	/// A negative value, the default, means retry without limit. With 3, the fourth retryable error
	/// stops the retries; with 0, the first one does.
	/// </summary>
	public virtual int MaxRetries {
		get { return -1; }
	}
	
	public virtual bool BlockUntilSucceeded {
		get { return false; }
	}
	
	public event PropertyChangedEventHandler PropertyChanged;
	public event Action<RetriableRequestAction> Succeeded;
	public event Action<RetriableRequestAction> Cancelled;
	public event Action<RetriableRequestAction> RetryLimitExceeded;
	
	protected abstract IPromise SendRequest();
	
	/// <summary>
	/// Counts retries across the recursive Execute calls on this instance and is never reset here,
	/// so it also drives the growing wait.
	/// </summary>
	private int retryCount;
	private bool _onceRequested = false;
	/// <summary>
	/// Set when SetExtraFieldValue has changed extraDataDic but _extraData has not yet been
	/// rewritten from it.
	/// </summary>
	private bool isExtraDataDicDirty;
	private Dictionary<string,object> extraDataDic;
	
	[ProtectFromCodeGenerator]
	public string ExtraData {
		get {
			RebuildExtraData();
			return _extraData;
		}
		private set {
			if (value == _extraData)
				return;
			_extraData = value;
			extraDataDic = null;
			isExtraDataDicDirty = false;
			OnPropertyChanged("ExtraData");
		}
	}
	
	/// <summary>
	/// The retry branch returns a new Execute call, so the promise from the first call settles only
	/// when the whole retry chain does.
	/// </summary>
	public IPromise Execute(bool saveBeforeFirstRequest = true)
	{
		if (Context == null || !Context.RetriableRequestActions.Contains(this))
			throw new InvalidOperationException("must be attached to context before Send()");

		if (!OnceRequested) {
			BeforeFirstRequest ();
			OnceRequested = true;
			if (saveBeforeFirstRequest)
				Context.SaveChanges ();
		}

		// Local to this call, so the cancel handler can tell a cancel from its own SendRequest
		// apart from one passed up by a retried Execute.
		bool retried = false;
		return SendRequest ()
				.ThenPromiseVoid (() => {
					// Once the context is no longer active, every branch returns Promise.NeverEnd
					// instead of settling, so no events or continuations run for an inactive
					// context.
					if (!Context.IsActive)
						return Promise.NeverEnd;
					OnSucceeded ();
					if (Succeeded != null)
						Succeeded (this);
					return Promise.Resolve ();
				})
				.CatchToPromise<RetriableRequestErrorToRetry> (_ => {
					if (!Context.IsActive)
						return Promise.NeverEnd;

					if (MaxRetries >= 0 && retryCount >= MaxRetries) {
						OnRetryLimitExceeded ();
						if (RetryLimitExceeded != null)
							RetryLimitExceeded (this);
						return Promise.Reject (new RetriableRequestRetryLimitExceededError ());
					}
					
					BeforeRetry ();
					retryCount++;
					retried = true;
					
					// リトライ間隔を調整 一旦0.1fに設定
					float retryWaitAmount = 0.1f * UnityEngine.Mathf.Pow(2, retryCount-1) * (UnityEngine.Random.value + 0.5f);
					const float maxWaitAmount = 60;
					// The delay doubles per retry and is scaled by a random factor from 0.5 to
					// 1.5. The first retry waits 0.05 to 0.15 seconds and the third 0.2 to 0.6.
					// From the tenth retry, with a 51.2 second base, the 60 second cap can apply.
					retryWaitAmount = UnityEngine.Mathf.Min(retryWaitAmount, maxWaitAmount);
					// The retried Execute skips the first-request steps because OnceRequested is
					// already true.
					return Wait (retryWaitAmount)
						.ThenPromiseVoid (() => Execute (saveBeforeFirstRequest));
				})
				.CatchToPromise<RetriableRequestCancelledError> (_ => {
					if (!Context.IsActive)
						return Promise.NeverEnd;
					// After a retry the cancel comes from the retried Execute, which has raised these
					// already, so it is only passed on.
					if (retried)
						return Promise.Reject (_);

					OnCancelled ();
					if (Cancelled != null)
						Cancelled (this);
					// A new error is rejected here, not the caught one.
					return Promise.Reject (new RetriableRequestCancelledError ());
				})
				.CatchToPromise (error => Context.IsActive ? Promise.Reject (error) : Promise.NeverEnd);
	}
	
	/// <summary>
	/// Parses ExtraData into the cache on first use, after the getter folds in pending changes. A
	/// missing key gives false and default(T); a key holding null gives true and default(T).
	/// Numeric and string targets go through Convert, so a JSON number parsed as a long still
	/// yields an int when T is int.
	/// </summary>
	protected bool TryGetExtraFieldValue<T>(string key, out T value)
	{
		if (extraDataDic == null)
			extraDataDic = (Dictionary<string,object>)Json.Deserialize(ExtraData);

		object got;
		if (!extraDataDic.TryGetValue(key, out got)) {
			value = default(T);
			return false;
		}
		
		var type = typeof(T);
		
		if (got == null) {
			value = default(T);
		} else if (type == typeof(string)) {
			value = (T)(object)Convert.ToString(got);
		} else if (type == typeof(int)) {
			value = (T)(object)Convert.ToInt32(got);
		} else if (type == typeof(bool)) {
			value = (T)(object)Convert.ToBoolean(got);
		} else if (type == typeof(double)) {
			value = (T)(object)Convert.ToDouble(got);
		} else if (type == typeof(float)) {
			value = (T)(object)Convert.ToSingle(got);
		} else if (type.IsEnum) {
			value = (T)(object)Convert.ToInt32(got); // enumのキャストエラー対策
		} else if (type == typeof(long)) {
			value = (T)(object)Convert.ToInt64(got);
		} else if (type == typeof(ProtectedInteger)) {
			value = (T)(object)new ProtectedInteger(Convert.ToInt32(got));
		} else {
			// Any other type must already match the parsed object, or the cast throws
			// InvalidCastException.
			value = (T)got;
		}

		return true;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException only when the key is absent; a stored null returns default(T).
	/// </summary>
	protected T GetExtraFieldValue<T>(string key)
	{
		T value;
		if (TryGetExtraFieldValue<T>(key, out value))
			return value;
		throw new KeyNotFoundException();
	}
	
	/// <summary>
	/// Changes only the cached dictionary. _extraData keeps its old text until RebuildExtraData
	/// runs, which the ExtraData getter does. The mapped accessor below reads _extraData directly,
	/// so it sees the change only after that rebuild.
	/// </summary>
	protected void SetExtraFieldValue<T>(string key, T value)
	{
		if (extraDataDic == null)
			extraDataDic = (Dictionary<string,object>)Json.Deserialize(ExtraData);
		
		extraDataDic[key] = value;
		isExtraDataDicDirty = true;
		OnPropertyChanged("ExtraData");
	}
	
	/// <summary>
	/// Does nothing unless a SetExtraFieldValue change is pending.
	/// </summary>
	public void RebuildExtraData()
	{
		if (isExtraDataDicDirty) {
			_extraData = (string)Json.Serialize(extraDataDic);
			isExtraDataDicDirty = false;
		}
	}
	
	/// <summary>
	/// The coroutine yields a WaitForSeconds, so the wait follows Unity's scaled game time.
	/// </summary>
	protected IPromise Wait(float seconds)
	{
		return Promise.Empty
				.ThenCoroutine(() => LSCoroutineExecutor.Try(_Wait(seconds)));
	}

	private System.Collections.IEnumerator _Wait(float seconds)
	{
		yield return new UnityEngine.WaitForSeconds(seconds);
	}

	protected virtual void BeforeFirstRequest() {}
	
	protected virtual void BeforeRetry() {}
	
	protected virtual void OnSucceeded() {}
	
	protected virtual void OnCancelled() {}
	
	protected virtual void OnRetryLimitExceeded() {}
	
	/// <summary>
	/// Covers only the three base-class columns; any other name throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					return obj => ((RetriableRequestAction)obj)._id;
				case "_type":
					return obj => ((RetriableRequestAction)obj)._type;
				case "_extraData":
					return obj => ((RetriableRequestAction)obj)._extraData;
				default:
					throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					return (obj, val) => ((RetriableRequestAction)obj)._id = (int)val;
				case "_type":
					return (obj, val) => ((RetriableRequestAction)obj)._type = (retriable_request_actions_type)(int)val;
				case "_extraData":
					return (obj, val) => ((RetriableRequestAction)obj)._extraData = (string)val;
				default:
					throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
