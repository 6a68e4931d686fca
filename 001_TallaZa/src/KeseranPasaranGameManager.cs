using System;
using System.Linq;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// けせらんぱせらん (期間イベントのビンの建物) のミニゲームの進行。
/// ゲームの時間 (セッション) と、次のゲームまでの待ち時間を管理する。状態は OtherStatus.KeseranPasaran* に保存されるので
/// 再起動しても続きから進む。待ち時間はビンのレベルの RecoveryTime (秒) で、ゲームの開始から数える。
/// </summary>
public class KeseranPasaranGameManager : SE9Singleton<KeseranPasaranGameManager>
{
	/// <summary>
	/// 1 回のゲームの長さ (秒)。
	/// </summary>
	public const float SESSION_SECONDS = 60f;

	/// <summary>
	/// ゲームの状態 (セッション中か、待ち時間) が変わった。
	/// </summary>
	public event Action<KeseranPasaranGameManager> StatusChanged;

	OtherStatus Status
	{
		get { return LSGameManager.GameContext.Street.OtherStatus; }
	}

	/// <summary>ゲーム中か</summary>
	public bool InSession
	{
		get { return Status.KeseranPasaranInSession != 0; }
	}

	/// <summary>次のゲームまでの時間 (過ぎていれば 0)</summary>
	public TimeSpan TimeToNext
	{
		get
		{
			var next = Status.KeseranPasaranNextGameTime;
			var now = LSDateTime.JapanNow;
			return now >= next ? TimeSpan.Zero : next - now;
		}
	}

	/// <summary>
	/// 街の準備ができたときに呼ぶ。ビンがあれば、続きのゲームか次のゲームの予約をする。
	/// </summary>
	public void Initialize()
	{
		// A bottle bought later begins its games as one found here would.
		BuildingManager.Instance.OnBuildingBought -= OnBuildingBought;
		BuildingManager.Instance.OnBuildingBought += OnBuildingBought;
		CancelInvoke();
		if (FindBottle() == null) {
			return;
		}

		if (InSession) {
			// A session saved as running is finished after a full round from now.
			Invoke("EndGame", SESSION_SECONDS);
			OnStatusChanged();
			return;
		}
		ScheduleNextGame();
	}

	/// <summary>
	/// ゲームを始める。待ち時間はここから数えはじめる。
	/// </summary>
	public void BeginGame()
	{
		CancelInvoke();
		var bottle = FindBottle();
		if (bottle == null || InSession) {
			return;
		}

		Status.KeseranPasaranInSession = 1;
		Status.KeseranPasaranNumEmerged = 0;
		Status.KeseranPasaranNumCaught = 0;
		Status.KeseranPasaranNextGameTime = LSDateTime.JapanNow.AddSeconds(bottle.NowLevelData.RecoveryTime);
		Invoke("EndGame", SESSION_SECONDS);
		OnStatusChanged();
	}

	void EndGame()
	{
		Status.KeseranPasaranInSession = 0;
		OnStatusChanged();
		ScheduleNextGame();
	}

	void ScheduleNextGame()
	{
		var wait = TimeToNext;
		if (wait <= TimeSpan.Zero) {
			BeginGame();
			return;
		}
		Invoke("BeginGame", (float)wait.TotalSeconds);
		OnStatusChanged();
	}

	void OnBuildingBought(PlayerBuilding building)
	{
		if (building.BuildingId == (int)buildings_id.KeseranPasaranBottle) {
			Initialize();
		}
	}

	PlayerBuilding FindBottle()
	{
		return LSGameManager.GameContext.Street.PlayerBuildings.GetByBuildingId(buildings_id.KeseranPasaranBottle).FirstOrDefault();
	}

	void OnStatusChanged()
	{
		if (StatusChanged != null) {
			StatusChanged(this);
		}
	}
}
