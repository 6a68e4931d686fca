/*
 * Keeps pending retriable request actions and drops each one when it succeeds, is cancelled or
 * exceeds its retry limit, through handlers attached on load or on Add. Only requests with
 * OnceRequested set are saved, and loaded requests get it set at start. SaveChanges rebuilds each
 * request's extra data before the base save.
 */
using System.Collections.Generic;
using EVVEVEX.Promise;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;


public class RetriableRequestActionSet : ChangeableEntitySetBase<GameContext, RetriableRequestAction>
{
	[Generated]
	public RetriableRequestActionSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public RetriableRequestActionSet(GameContext context, IEnumerable<RetriableRequestAction> entities) : base(context, entities)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public RetriableRequestActionSet(GameContext context) : base(context)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	private void Initialize_Generated()
	{
		// 特になし
	}
	
	
	private void Initialize()
	{
		foreach (var request in this.Entities) {
			this.ObserveRequest(request);
			// Loaded requests are marked so that ShouldSave keeps saving them.
			request.OnceRequested = true;
		}
	}
	
	
	public IPromise ExecuteAll()
	{
		bool shouldBlockGame;
		return this.ExecuteAll(out shouldBlockGame);
	}
	
	public IPromise ExecuteAll(out bool shouldBlockGame)
	{
		// True if any pending request has BlockUntilSucceeded set. With no requests it is false.
		shouldBlockGame = this.Entities.Any(x => x.BlockUntilSucceeded);
		
		// Rejects as soon as any request rejects, under the usual Promise.All rule.
		return Promise.All(this.Entities.Select(x => x.Execute()).ToArray());
	}
	
	
	// アクションを追加
	public void Add(RetriableRequestAction request)
	{
		// The request is observed right after it is added, so any outcome removes it.
		this.AddInternal(request);
		this.ObserveRequest(request);
	}

	public override void SaveChanges(bool runInTransaction)
	{
		foreach (var request in this.Entities) {
			// Extra data is rebuilt before the base save, so the save writes current values.
			request.RebuildExtraData();
		}
		
		base.SaveChanges(runInTransaction);
	}

	private void Remove(RetriableRequestAction request)
	{
		// Handlers are detached before removal, so a removed request no longer reaches this set.
		this.UnobserveRequest(request);
		
		this.RemoveInternal(request);
	}
	
	
	private void ObserveRequest(RetriableRequestAction request)
	{
		request.Succeeded += this.Request_Succeeded;
		request.Cancelled += this.Request_Cancelled;
		request.RetryLimitExceeded += this.Request_RetryLimitExceeded;
	}
	
	private void UnobserveRequest(RetriableRequestAction request)
	{
		request.Succeeded -= this.Request_Succeeded;
		request.Cancelled -= this.Request_Cancelled;
		request.RetryLimitExceeded -= this.Request_RetryLimitExceeded;
	}

	private void Request_Succeeded(RetriableRequestAction request)
	{
		this.Remove(request);
	}

	private void Request_Cancelled(RetriableRequestAction request)
	{
		this.Remove(request);
	}
	
	private void Request_RetryLimitExceeded(RetriableRequestAction request)
	{
		this.Remove(request);
	}
	
	
	/// <summary>
	/// A request added through Add is not saved until its OnceRequested is set.
	/// </summary>
	protected override bool ShouldSave(RetriableRequestAction entity)
	{
		return entity.OnceRequested;
	}
}
