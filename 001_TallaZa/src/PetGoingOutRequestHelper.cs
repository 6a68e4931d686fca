/*
 * Sends the pet go-out request and turns every failure into a PetGoingOutError or a recovered
 * success. Request saves player data locally, saves to the server, then calls the go-out API. If
 * the go-out call fails with something other than an API-level error, the user sees a
 * network-check dialog. The pet's latest visit record is then fetched to learn whether the go-out
 * took effect anyway. One waiting animation, held in loadingAnim, is shown before each server call
 * and dismissed before the dialog and when the whole chain settles.
 */
using System;
using System.Linq;
using UnityEngine;
using EVVEVEX;
using EVVEVEX.Promise;

/// <summary>
/// ペット行きます・ペット戻りますのAPIをコールしてエラーの処理をするヘルパークラスです。
/// </summary>
public class PetGoingOutRequestHelper
{
	private LoadingAnimationMetaData loadingAnim;

	/// <summary>
	/// Initializes a new instance of the <see cref="PetGoingOutRequestHelper"/> class.
	/// </summary>
	/// <param name="player">Player.</param>
	/// <param name="playerPet">Player pet.</param>
	/// <param name="targetPlayerId">出先のプレイヤーID</param>
	public PetGoingOutRequestHelper(Player player, PlayerPet playerPet, int targetPlayerId)
	{
		if (player == null) throw new ArgumentNullException("player");
		if (playerPet == null) throw new ArgumentNullException("playerPet");

		Player = player;
		PlayerPet = playerPet;
		this.TargetPlayerId = targetPlayerId;
	}

	#region public properties

	/// <summary>
	/// 主人であるプレイヤー
	/// </summary>
	public Player Player { get; private set; }

	public PlayerPet PlayerPet { get; private set; }

	/// <summary>
	/// 行き先のプレイヤーID
	/// </summary>
	public int TargetPlayerId { get; private set; }

	/// <summary>
	/// Whether the request has already been made.
	/// </summary>
	public bool IsRequested { get; private set; }

	#endregion

	#region public methods

	/// <summary>
	/// ペット行きます・戻りますのリクエスト
	/// </summary>
	public IPromise Request()
	{
		// An instance is single-use: IsRequested is never reset, so any second call rejects.
		if (this.IsRequested)
		{
			return Promise.Reject("Already requested.");
		}
		// Set before any asynchronous step, so a call made while the first request is still
		// pending is also rejected.
		this.IsRequested = true;

		#region Save PlayerData and API
		LSGameManager.Instance.SavePlayerData(true);

		// The Catch below is attached to the go-out promise only. A failed server save skips it
		// and reaches the caller as the PetGoingOutError made in SaveToServer.
		return SaveToServer()
			.ThenPromiseVoid(() =>
				CallGoOutAPI()
					.Catch((errorGoOut, callback) =>
					{
						Debug.Log("[PetGoingOutRequestHelper]GoOutAPI failed: " + errorGoOut);

						// Only these two error types are recovered; anything else is rethrown as
						// an Exception, wrapping non-exceptions by their ToString.
						var apiResponse = errorGoOut as LSAPIResponse;
						var hspResult = errorGoOut as HSPResult;
						if (apiResponse == null && hspResult == null)
						{
							// LSAPIResponse でもHSPResult でもない場合は、そのままスローする。
							throw (errorGoOut is Exception)
									? errorGoOut as Exception
									: new Exception(errorGoOut.ToString());
						}

						// ・エラーがセッションや課金エラーなどの理由である場合は↓をコールバックする。
						//		新しいエラー： PetGoingOutError.IsVisitStateUnknown	：false、PetGoingOutError.Response ：エラーになったAPIレスポンス
						if (apiResponse != null && apiResponse.IsFailedByAPIError)
						{
							// Returning here skips the network-check dialog and the visit fetch.
							callback.OnFailure(new PetGoingOutError(false, apiResponse));
							return;
						}

						// ・通信確認ダイアログを表示する。
						RequestNetworkCheckToUser()
							.ThenPromise(FetchLatestPetVisits)
							.Then(latestPetVisit =>
							{
								// 最新のペットビジットでペット戻っていない場合は、戻ったことを通知するコールバック
								if (latestPetVisit != null && !latestPetVisit.GetHomeTimeIsOver)
								{
									// A visit for this pet with GetHomeTimeIsOver false resolves
									// the caught promise, so Request's caller sees success
									// although the go-out call failed.
									callback.OnSuccess();
								}
								// 最新のペットビジットでペット戻った場合は、エラー案内ダイアログ表示のコールバック
								else
								{
									// 新しいエラー：　PetGoingOutError.IsVisitStateUnknown：false、PetGoingOutError.ResponseError：なし
									callback.OnFailure(new PetGoingOutError(false, "latest pet not visited."));
								}
							})
							.Catch((LSAPIResponse errorFetchLatestPetVisits) =>
							{
								// ・通信エラーの場合
								// 新しいエラー：　PetGoingOutError.IsVisitStateUnknown：true、PetGoingOutError.ResponseError：APIレスポンス
								callback.OnFailure(new PetGoingOutError(true, errorFetchLatestPetVisits));
							})
							.Catch((HSPResult errorFetchLatestPetVisitsHsp) =>
							{
								// ・通信エラーの場合（HSPResult）
								callback.OnFailure(new PetGoingOutError(true, errorFetchLatestPetVisitsHsp.ToString()));
							});

					}))
					.Finally(() => DismissLoadingAnimation());

		#endregion
	}
	#endregion

	#region private methods

	/// <summary>
	/// The loading animation starts here, before the first server call. An LSAPIResponse rejection
	/// becomes a PetGoingOutError with IsVisitStateUnknown false.
	/// </summary>
	private IPromise SaveToServer()
	{
		Debug.Log("[PetGoingOutRequestHelper]SaveToServer");
		EnsureLoadingAnimation();

		return LSGameManager.GameContext.SaveToServer(false)
			.PipeError((LSAPIResponse resp) => (object)new PetGoingOutError(false, resp));
	}

	private IPromise CallGoOutAPI()
	{
		Debug.Log("[PetGoingOutRequestHelper]CallGoOutAPI");
		EnsureLoadingAnimation();

		// Sends the pet's Id and TargetPlayerId; the result is passed through unchanged to
		// Request's Catch.
		return APISingletonModel<GoOutPetAPI>.Instance.Call(this.PlayerPet.Id, this.TargetPlayerId);
	}

	private IPromise RequestNetworkCheckToUser()
	{
		Debug.Log("[PetGoingOutRequestHelper]RequestNetowrkCheckToUser");
		// Dismissed first, so the waiting animation is not left up while the user reads the
		// dialog.
		DismissLoadingAnimation();

		// Resolves only when the dialog closes and has no reject path, so the chain waits for the
		// user before fetching visits.
		return Promise.Create((resolve, reject) =>
		{
			var dialog = SE9UIManager.CreateWindow<LSConfirmDialogWithoutForceClose>(string.Empty, true);

			var loc = Localization.instance;
			dialog.SetTitle(loc.Get("CommonErrorDialogTitle"));
			dialog.SetMessage(loc.Get("CommonErrorDialogMessage"));
			dialog.SetDialogType(ConfirmDialogType.Simple);

			dialog.Show();
			dialog.OnClose += () => resolve();
		});
	}

	private IPromise<PlayerPetVisit> FetchLatestPetVisits()
	{
		Debug.Log("[PetGoingOutRequestHelper]FetchLatestPetVisits");
		EnsureLoadingAnimation();

		// Picks the first visit matching this pet; with no match the result is null, which Request
		// reports as a failure.
		return APISingletonModel<GetPetInfo>.Instance.Call(this.Player.Id)
			.Then(playerPetVisits => playerPetVisits.FirstOrDefault(x => x.IsByPlayerPet(this.PlayerPet)));
	}

	/// <summary>
	/// Keeps at most one animation: repeated calls reuse the current one until it is dismissed.
	/// </summary>
	private void EnsureLoadingAnimation()
	{
		if (this.loadingAnim == null)
		{
			this.loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		}
	}

	private void DismissLoadingAnimation()
	{
		// Does nothing when no animation is up, so the dialog step and Request's Finally can both
		// call it.
		if (this.loadingAnim != null)
		{
			this.loadingAnim.Dismiss();
			this.loadingAnim = null;
		}
	}

	#endregion
}

/// <summary>
/// PetGoingOutRequestHelper によるエラー
/// </summary>
public class PetGoingOutError : Exception
{
	/// <summary>
	/// The message is resp.ToString(), so resp must be non-null or construction throws a
	/// NullReferenceException.
	/// </summary>
	public PetGoingOutError(bool isVisitStateUnknown, LSAPIResponse resp)
		: base(resp.ToString())
	{
		IsVisitStateUnknown = isVisitStateUnknown;
		Response = resp;
	}

	/// <summary>
	/// This overload stores isVisitStateUnknown without a response.
	/// </summary>
	public PetGoingOutError(bool isVisitStateUnknown, string message)
		: base(message)
	{
		// Response stays null with this overload; callers read the reason from Message.
		IsVisitStateUnknown = isVisitStateUnknown;
	}

	/// <summary>
	/// ペット戻る、行くの状態が不明であること。
	/// つまり、今どのペットが出かけているか分からない。
	/// ペット情報を取りに行くAPIのコールが失敗したときにtrueになる。
	/// trueの場合は、メッセージに「ペットが行方不明になりました」と表示するダイアログを表示するのが想定による使用。
	/// falseの場合は、Visit系APIのコールが失敗したケースが想定。
	/// </summary>
	public bool IsVisitStateUnknown { get; private set; }

	/// <summary>
	/// APIコール結果
	/// </summary>
	public LSAPIResponse Response { get; private set; }
}
