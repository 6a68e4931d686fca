/*
 * Runs an item auto collector through a cycle. StartCollection asks the collection store to begin
 * a collection for this building. The collection later calls OnCollectionDone, which sets the
 * recovery deadline, and OnCollectionReceived once its items are taken. A new start needs the
 * recovery time to have passed and no collection record to exist. Moving is blocked while a
 * collection is unfinished, Upgrade throws while any collection exists, and section changes are
 * forwarded to the current collection.
 */
using System;
using System.Collections.Generic;

public class PlayerItemAutoCollectorBuilding : PlayerBuilding, IUpgradable
{
    /// <summary>
    /// 収集開始（手動起動）時に通知。
    /// </summary>
    public event Action CollectionStarted;
    
    /// <summary>
    /// 収集完了時に通知。
    /// </summary>
    public event Action CollectionDone;

    /// <summary>
    /// 収集物受け取り時に通知。
    /// </summary>
    public event Action CollectionReceived;
    /// <summary>
    /// 収集処理中。
    /// PlayerItemCollectionインスタンスが存在する時はこれをtrue。
    /// （コレクションで収集物を受け取っていなければ、収集済みでもtrue。）
    /// </summary>
    public bool HasCurrentCollection
    {
        get { return GetCurrentCollection() != null; }
    }

    /// <summary>
    /// 収集を開始可能。（＝手動起動可能）
    /// </summary>
    public bool CanStartCollection
    {
        // Both conditions must hold, so a finished but unreceived collection blocks a start even
        // after recovery.
        get { return !IsRecovering && !HasCurrentCollection; }
    }

    /// <summary>
    /// 収集機を使用可能になるまでの時間。
    /// この時間が経過しないと、手動起動できない。
    /// 収集機は最後に手動起動（or 自動起動条件クリア）した以後、この時間が経過するまでは使用できない。
    /// </summary>
	public bool IsRecovering
    {
        // An unset deadline reads as DateTime.MinValue, so a collector that has never collected is
        // not recovering.
        get { return LSDateTime.JapanNow < NextRecoveredTime; }
    }

    /// <summary>
    /// Hides the base nullable property with a non-null view; assigning always stores a value.
    /// </summary>
    public DateTime NextRecoveredTime
    {
        get { return base.NextRecoveredTime ?? DateTime.MinValue; }
        set
        {
            base.NextRecoveredTime = value;
        }
    }

    public ItemAutoCollector ItemAutoCollector
    {
        // Looked up by master building and current Level, so the result changes after an upgrade.
        get { return Context.ItemAutoCollectors.FindByBuildingAndLevel(this.Building, Level); }
    }

    /// <summary>
    ///収集処理中の場合は、移動を不可とする。
    /// </summary>
    public override bool AllowsMove
    {
        get
        {
            var collection = GetCurrentCollection();
            if (collection != null)
            {
                // A finished collection does not block moving; only an unfinished one does.
                if (!collection.IsDone)
                    return false;
            }
            // 収集処理中でなければ移動可。
            return base.AllowsMove;
        }
    }

    /// <summary>
    /// 収集処理開始（＝手動起動）。
    /// </summary>
    public PlayerItemAutoCollection StartCollection()
    {
        // Throws instead of returning null, so callers should check CanStartCollection first.
        if( !CanStartCollection )
            throw new InvalidOperationException( "Cannot start collection." );

        var collection = Context.PlayerItemAutoCollections.Start(this);

        // イベント通知
        if (CollectionStarted != null)
            CollectionStarted();

        return collection;
    }

    /// <summary>
    /// 現在処理中のコレクションインスタンスを得る。
    /// </summary>
    public PlayerItemAutoCollection GetCurrentCollection()
    {
        // Without a Context there is no collection, so HasCurrentCollection is false.
        if (Context == null)
            return null;
        else
            return Context.PlayerItemAutoCollections.FindByPlayerBuilding(this);
    }

    // 内部で呼ばれる、収集処理完了検知コールバック。
    // （時間経過による終了や、開始からコレクションが存在するままロード・再開した際などにこのメソッドが呼ばれる。）
    internal void OnCollectionDone(PlayerItemAutoCollection sender)
    {
        // Recovery counts from the done time, not from now. For example, done at 10:00 with a
        // 2-hour RecoveryTime gives 12:00 even if this runs at 11:00. It uses the collector for
        // the current Level.
        this.NextRecoveredTime = sender.DoneDatetime.Add( this.ItemAutoCollector.RecoveryTime );

        if (CollectionDone != null)
            CollectionDone();
    }

    // 内部で呼ばれる、収集物受取処理検知コールバック
    // PlayerItemCollectionのStep.ReceiveCollectedで処理された完了を検出する
    internal void OnCollectionReceived(PlayerItemAutoCollection sender)
    {
        if( CollectionReceived != null )
            CollectionReceived();
    }

	public override void OnBeforeRemove() {
        base.OnBeforeRemove();

        // Base removal handling runs first, then the collection store is told this collector is
        // leaving.
        Context.PlayerItemAutoCollections.OnBeforeCollectorRemove(this);
    }

	/// <summary>
	/// 現在処理中のコレクションが存在し、それが収集可能な状態で、かつ収集リソースがソース区画と共通の場合は、
	/// ソース区画の変更に連動してターゲットエリア内区画を更新する。
	/// </summary>
	protected override void OnLeftSectionChanged(int oldValue, int newValue) {
		base.OnLeftSectionChanged(oldValue, newValue);
		PlayerItemAutoCollection collect = GetCurrentCollection();
		if (collect != null)
		{
			// Only a current collection, finished or not, receives the section change.
			collect.OnCollectorSectionChanged(oldValue, newValue);
		}
	}
	
	/// <summary>
	/// アップグレード後のレベルでの自動集金機を取得する。
	/// </summary>
	/// <returns>The next level item auto collector.</returns>
	public ItemAutoCollector GetNextLevelItemAutoCollector(){
		// Same master building, looked up at Level + 1.
		return Context.ItemAutoCollectors.FindByBuildingAndLevel(Building, Level + 1);
	}

    /// <summary>
    /// 集金範囲内の区画Idリストを取得する。
    /// </summary>
    /// <returns></returns>
    public HashSet<int /* sectionIndex */> GetCurrentTargetableSections()
    {
        bool nonCollectableSectionExistsInTargetRange;
        // The out flag is discarded.
        return GetCurrentTargetableSections(out nonCollectableSectionExistsInTargetRange);
    }

    /// <summary>
    /// 集金範囲内の区画Idリストを取得する。(外部参照用)
    /// </summary>
    /// <param name="nonCollectableSectionExistsInTargetRange"></param>
    /// <returns></returns>
    public HashSet<int /* sectionIndex */> GetCurrentTargetableSections( out bool nonCollectableSectionExistsInTargetRange )
    {
        // A new decider is built from this building on each call.
        var decider = new PlayerItemAutoCollection.TargetSectionDecider(this);
        return decider.GetTargetableSections(out nonCollectableSectionExistsInTargetRange);
    }

    /// <summary>
    /// 集金範囲内に、集金できないアイテムが存在するかどうかを取得する。
    /// </summary>
    /// <returns></returns>
    public bool NonCollectableSectionExistsInTargetArea()
    {
        var decider = new PlayerItemAutoCollection.TargetSectionDecider(this);
        return decider.NonCollectableSectionExistsInTargetRange();
    }

    /// <summary>
    /// 指定位置に配置した自動集金機の集金範囲内に、集金できないアイテムが存在するかどうかを取得する。
    /// </summary>
    public bool NonCollectableSectionExistsInTargetAreaIfOn(IPlayerBuildingMap playerBuildingMap)
    {
        int sectionIndex, subIndex;
        // Section and sub index come from the given map rather than the current placement, so a
        // candidate position can be checked.
        playerBuildingMap.TryGetSectionOf(this, out sectionIndex, out subIndex);
        var decider = new PlayerItemAutoCollection.TargetSectionDecider(playerBuildingMap, GetPlayerScene(false), ItemAutoCollector, sectionIndex, subIndex);
        return decider.NonCollectableSectionExistsInTargetRange();
    }

    /// <summary>
    /// 移動ターゲットエリアアイコンスプライトを取得する。
    /// </summary>
    /// <param name="uiSprite"></param>
    public void LoadIconSpriteTo(ItemAutoCollectorIconType iconType, UISprite uiSprite)
    {
        this.ItemAutoCollector.LoadIconSpriteTo(iconType, uiSprite);
    }

    public void Upgrade()
    {
        // アップグレード時にCurrentCollectionが存在する場合は例外
        if (this.HasCurrentCollection)
            throw new InvalidOperationException();

        // Reached only when no collection record exists.
        UpgradeBase();
	}

    public UpgradeStatus CheckUpgradeStatus()
    {
        return CheckUpgradeStatusBase();
    }

	/// <summary>
	/// The upgrade icon is never shown for collectors.
	/// </summary>
	public bool UpgradeIconEnable()
	{
		return false;
	}
}
