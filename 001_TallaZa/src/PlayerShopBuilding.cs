/*
 * Tracks a shop's sales cycle against its current level data. Shopping adds bonus-adjusted amounts
 * to Income until it reaches the level's total income, while StockCollectionCount counts stocks
 * waiting to be collected. InventoryReplenishment uses up one stock: it moves a share of
 * CollectionSales out of Income, adds one to FillCount, and returns the experience and sales as a
 * reward. The counter setters clamp to level-derived limits and notify only on a real change. An
 * upgrade is offered only after construction completes and once FillCount reaches the next level's
 * ExperienceOrFillCount; the upgrade zeroes the counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerShopBuilding : PlayerBuilding, IUpgradable
{
	/// <summary>
	/// Plain delegate fields, invoked after Income or StockCollectionCount actually changes.
	/// </summary>
	public Action OnIncomeChanged, OnCollectionCountChanged;

	/// <summary>
	/// デフォルトコンストラクタ
	/// </summary>
	public PlayerShopBuilding() : base()
	{
		// The stock timer starts when the object is created.
		this.CurrentStockTime = LSDateTime.JapanNow;
	}

	public int Income
	{
		get { return SE9Utility.Instance.ConverNullableInteger(this._income, 0); }
		set
		{
			// 現在の収益中で最大の収益になる
			value = Mathf.Clamp(value, 0, GetTotalIncome());

			if (this._income != value) {
				this._income = value;
				OnPropertyChanged("Income");

				if (OnIncomeChanged != null)
					OnIncomeChanged();
			}
		}
	}

	public int FillCount
	{
		get { return SE9Utility.Instance.ConverNullableInteger(this._fillCount, 0); }
		set
		{
			// ランクアップに必要な経験値、もしくはランクアップ時に喜んだ回数:最大値までに制限する
			var level = this.NextLevelData;
			// With no next level data the value is stored without clamping.
			if (level != null)
			{
				var max = SE9Utility.Instance.ConverNullableInteger(level.ExperienceOrFillCount, 0);
				// For example, with ExperienceOrFillCount 5, setting 7 stores 5 and setting -1
				// stores 0.
				value = Mathf.Clamp(value, 0, max);
			}

			if (this._fillCount != value) {
				this._fillCount = value;
				OnPropertyChanged("FillCount");
			}
		}
	}

	public int StockCollectionCount
	{
		get { return SE9Utility.Instance.ConverNullableInteger(this._stockCollectionCount, 0); }
		set
		{
			// 最大値までに制限する
			value = Mathf.Clamp(value, 0, this.MaxCollectionStock);

			if (this._stockCollectionCount != value) {
				this._stockCollectionCount = value;
				OnPropertyChanged("StockCollectionCount");

				if (OnCollectionCountChanged != null)
					OnCollectionCountChanged();
			}
		}
	}

    /// <summary>
    /// 一度にコレクション可能な量（StockCollectionCountで掛け算の必要があり）
    /// </summary>
	public int CollectionSales
	{
		get { return SE9Utility.Instance.ConverNullableInteger(this._collectionSales, 0); }
		set
		{
			// 現在貯めてある収益：最大値までに制限する
			value = Mathf.Clamp(value, 0, GetTotalIncome());

			if (this._collectionSales != value) {
				this._collectionSales = value;
				OnPropertyChanged("CollectionSales");
			}
		}
	}

	public DateTime CurrentStockTime
	{
		get {
			// Set lazily through the setter, so the first read also raises a change notification.
			if (!this._currentStockTime.HasValue)
				this.CurrentStockTime = LSDateTime.JapanNow;

			return this._currentStockTime.Value;
		}
		set
		{
			if (this._currentStockTime != value) {
				this._currentStockTime = value;
				OnPropertyChanged("CurrentStockTime");
			}
		}
	}

	/// <summary>
	/// 現在貯めてあるストック
	/// </summary>
	public int Stock
	{
		// Unsold income left at this level, never negative.
		get { return Mathf.Max(GetTotalIncome() - this.Income, 0); }
	}

	/// <summary>
	/// 品補充可能か
	/// </summary>
	public bool IsStackable
	{
		get
		{
			var level = this.NowLevelData;
			// False before construction; NowLevelData must exist.
			return this.IsConstructed && (this.StockCollectionCount < level.MaxCollectionStock);
		}
	}

	/// <summary>
	/// ストックが満タンになるまでの残り品数
	/// </summary>
	public int RemainStockCount
	{
		get { return this.NowLevelData.MaxCollectionStock - this.StockCollectionCount; }
	}

	/// <summary>
	/// ストックが満タンになるまでの完了時間
	/// </summary>
	public int FullStockRemainTime
	{
		get {
            int remainTime = 0;
			var remainCount = this.RemainStockCount;
			if (0 < remainCount) {
				var sub = LSDateTime.JapanNow - this.CurrentStockTime;
				// For example, MinCollectionTime 60, 3 stocks remaining and 50 seconds since
				// CurrentStockTime give 180 - 50 = 130 seconds. The result goes negative once that
				// time has passed.
				remainTime = this.NowLevelData.MinCollectionTime * remainCount - (int)sub.TotalSeconds;
			}
            return remainTime;
		}
	}

	/// <summary>
	/// 次の品が入荷するまでの残り時間
	/// </summary>
	public int NextStockRemainTime
	{
		get {
            int remainTime = 0;
			if (this.IsStackable) {
				// Seconds from now until CurrentStockTime plus MinCollectionTime; negative once
				// overdue, and 0 when not stackable.
				var targetTime = this.CurrentStockTime.AddSeconds(this.NowLevelData.MinCollectionTime);
				var sub = targetTime - LSDateTime.JapanNow;
				remainTime = (int)sub.TotalSeconds;
			}
            return remainTime;
		}
	}

	/// <summary>
	/// このお店全ての在庫を売り切るまでの完了時間
	/// </summary>
	public DateTime EndTimeOfSelling
	{
		get
		{
			if (this.RemainStockCount > 0) {
				return LSDateTime.JapanNow.AddSeconds(this.FullStockRemainTime);
			} else {
				// When stock is full this returns CurrentStockTime rather than a time from now.
				return this.CurrentStockTime;
			}
		}
	}

	/// <summary>
	/// 住民が買い物に行った時の経験値
	/// </summary>
	public int ResidentShoppingExperience
	{
		get { return this.NowLevelData.ResidentShoppingExperience; }
	}

	/// <summary>
	/// 一度にコレクション可能な最大の数
	/// この数が数少ないほど、プレーヤーが頻繁にコレクションをしなけばならない
	/// </summary>
	public int MaxCollectionStock
	{
		get { return this.NowLevelData.MaxCollectionStock; }
	}

	/// <summary>
	/// プレーヤーがコレクションする時、もらえる経験値
	/// これは回数に比例する
	/// </summary>
	public int MaxCollectionPlayerExperience
	{
		get { return this.NowLevelData.MaxCollectionPlayerExperience; }
	}

	/// <summary>
	/// 一度にコレクション可能な最小間隔
	/// この時間が多いほど、プレーヤーが頻繁にコレクションをしなければならなくなる
	/// </summary>
	public int MinCollectionTime
	{
		get { return this.NowLevelData.MinCollectionTime; }
	}
    
    /// <summary>
    /// 収益の最大値
    /// </summary>
	public int MaxIncome
	{
		get { return SE9Utility.Instance.ConverNullableInteger(this.NowLevelData.Income, 0); }
	}
	
	// 内装品
	public IEnumerable<ShopAccessory> Accessories
	{
		get
		{
			if (this.BuildingData == null)
				return Enumerable.Empty<ShopAccessory>();

			return this.BuildingData.Accessories;
		}
	}

    /// <summary>
    /// ショップが一つ買い物に利用された場合に再計算する。
    /// </summary>
    /// <returns></returns>
    public InventoryReward InventoryReplenishment()
    {
        // Experience is the level's full value regardless of how many stocks remain.
        var exp = MaxCollectionPlayerExperience;

        // ストックの時間経過リセット・加算
        if (this.FullStockRemainTime <= 0)
        {
            this.CurrentStockTime = LSDateTime.JapanNow;
        }

        // 売上額再計算・加算
        int salesToAdd;
        if (this.StockCollectionCount == 1)
        {
            // 収集する回数が１回の場合、余り等の処理をぬきにして一気に補充情報を書き込む。
            salesToAdd = this.Income;
            this.Income = 0;
            this.CollectionSales = 0;
        }
        else
        {
            // 収集する数が１以上の場合、余りを考慮した算出する。
            salesToAdd = Mathf.CeilToInt((float)CollectionSales / (float)this.StockCollectionCount);
            this.Income -= salesToAdd;
            this.CollectionSales -= salesToAdd;
        }

        // フィルカウント
        this.FillCount += 1;

        // ストック回数をリセット・減算
        this.StockCollectionCount -= 1;

        // ClientData更新
        LSGameManager.GameContext.Street.PlayerActivities.ChargeCommodity(this.BuildingId, 1);

        // 戻り値
        var reward = new InventoryReward(exp,salesToAdd);

        return reward;
    }

	public void Upgrade()
	{
		// Zeroing before UpgradeBase means the new level starts with no income, fills or stock.
		this.Income = 0;
		this.FillCount = 0;
		this.CollectionSales = 0;
		this.StockCollectionCount = 0;

        UpgradeBase();
	}

	public bool Shopping(int amount, bool inMyStreet, out int actualAmount) {
		if (!IsAvailable(inMyStreet)) {
			amount = actualAmount = 0;
			// Unavailable shops report 0 sold.
			return false;
		}

		// ゲーム外では常にお店は利用できるように
		if (!LSGameManager.IsPlayerScene) {
            amount = actualAmount = 0;
			return true;
		}

		int totalIncome = GetTotalIncome();

		// 売上が現在の収益量より少なければ
		if (this.Income < totalIncome) {
			// pop音
			SoundManager.Instance.PlaySe(SoundManager.SeType.se13);

			// 売上を更新
			if (!this.IsStackable) {
				// When stock is full or the shop is not constructed, the stock timer restarts from
				// now.
				this.CurrentStockTime = LSDateTime.JapanNow;
			}

			// 収益が売り上げを超えないように
			var remainingIncome = totalIncome - this.Income;
			// ボーナスも含めて計算
			var amountWithBonus = (int)Math.Ceiling(amount * (1f + GetBonus()));
			actualAmount = Math.Min(amountWithBonus, remainingIncome);
			this.Income += actualAmount;

			return true;
		} else {
            actualAmount = 0;
		}
		return false;
	}

	/// <summary>
	/// 残りの利益を全て売り上げる
	/// </summary>
	public void ShoppingAll(bool maximizeCollectionStockCount, bool inMyStreet)
	{
		int ignored;
		// Offers the whole total income; Shopping caps it at what remains, then CollectionSales is
		// set to the full total.
		this.Shopping(this.GetTotalIncome(), inMyStreet, out ignored);
		this.CollectionSales = this.GetTotalIncome();

		if (maximizeCollectionStockCount)
			this.StockCollectionCount = this.MaxCollectionStock;
	}

	/// <summary>
	/// アップグレードの状態をチェックする
	/// </summary>
	/// <returns>
	/// アップグレードの状態
	/// </returns>
	public UpgradeStatus CheckUpgradeStatus()
	{
		var status = UpgradeStatus.None;

		switch (Status)
		{
			case player_buildings_status.ConstructCompleted:
				
				status = CheckUpgradeStatusBase();
				// フィル回数が条件満たしてない場合
				if (status != UpgradeStatus.None)
				{
					var nextLevel = this.NextLevelData;

					// FillCount は今のままだとキャストできないので応急処置
					var fillCount = SE9Utility.Instance.ConverNullableInteger(this._fillCount, 0);
					// Uses the raw field with 0 for a missing value, compared against the next
					// level's requirement.
					if (fillCount < nextLevel.ExperienceOrFillCount)
						status = UpgradeStatus.None;
				}
				break;
		}
	 	
		return status;
	}

	/// <summary>
	/// ショップが利用可能かどうか
	/// </summary>
	/// <param name='inMyStreet'>
	/// TRUE：　利用者が住民
	/// FALSE：　住民以外
	/// </param>
	/// <returns>
	/// 利用可能かどうか
	/// </returns>
	public bool IsAvailable(bool inMyStreet)
	{
		if (IsSleepBuilding)
			return false;

		if (inMyStreet)
		{
			var income = this.Income;
			var maxIncome = this.GetTotalIncome();
			
			// 住民に対して売上が終わり、
			// または品が満タンの場合は利用できない
			if (income >= maxIncome || this.StockCollectionCount >= this.NowLevelData.MaxCollectionStock)
				return false;
		}

		return this.IsConstructed;
	}

    /// <summary>
    /// 他人街でショップに入れるかの判定に使う
    /// 利用されていなければtrueを返す
    /// </summary>
    /// <param name="inMyStreet"></param>
    /// <returns></returns>
    public override bool IsVisitable(bool inMyStreet)
    {
    	// A shop is also not visitable while a character is using it.
    	var result = this.IsAvailable( inMyStreet ) && !IsInUseByCharacter;
    	
		return result;
    }

	/// <summary>
	/// ボーナス計算
	/// </summary>
	/// <returns>ボーナス(%)</returns>
	public float GetBonus()
	{
		// このヘルパを使うと状況に応じたボーナス（満足度、イベントボーナス）も自動的に加味されたものを取得できます
		return BonusManager.GetTotalBonusWithCombo(this);
	}

	/// <summary>
	/// 総収益を取得する
	/// </summary>
	/// <returns>総収益</returns>
	public int GetTotalIncome()
	{
		// Total income is the current level's Income, or 0 when unset.
		return this.NowLevelData.Income ?? 0;
	}

	public bool UpgradeIconEnable() {
		return true;
	}
}
