/*
 * Runs Jheon's visit as a state machine held in State. Start places him at the shop's x position
 * and shows a one-time help icon. He starts in Returned if a won item is waiting, otherwise in
 * Hello, and AimArchived moves Hello to Strolling. Tapping the icon while Strolling requests help
 * and opens a conversation. Closing that conversation calls a pooled glider, which he rides away
 * until he is destroyed. Tapping while Returned grants the won item through a reward panel and a
 * conversation, and then he is destroyed. Reset runs on game reset and on destroy. It unsubscribes
 * the reset handler and returns a glider that is still active to the pool.
 */
using System.Collections;
using System.Linq;
using TallaZa;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// ジョーンは移動する
/// </summary>
public class HelperJheonController : CharacterMoveControllerBase
{
	/// <summary>
	/// ジョーンの移動できる範囲。
	/// </summary>
	public const int MOVING_SECTION_RANGE = 7;

	/// <summary>
	/// グライダープレファブのリソースパス。
	/// </summary>
	[SE9ResourcePath(typeof(GameObject))]
	public string gliderPrefabPath;

	/// <summary>
	/// グライダーに乗った時の位置オフセット。
	/// </summary>
	public Vector3 offsetOnGlider;

	/// <summary>
	/// ジョーンのデータ
	/// </summary>
	private PlayerJheon jheonData;

	/// <summary>
	/// ジョーンのアイコンコントローラー
	/// </summary>
	private ResidentIconController iconController;

	/// <summary>
	/// ジョーンのショップコントローラー
	/// </summary>
	private JheonsShopController jheonsShop;

	/// <summary>
	/// ジョーンのグライダー
	/// </summary>
	private JheonsGlider glider;

	/// <summary>
	/// ジョーンがグライダーに乗っているかどうか
	/// </summary>
	private bool ridingOnGlider;

	/// <summary>
	/// グライダープール。
	/// </summary>
	private SE9PrefabObjectPool gliderPool;

	/// <summary>
	/// ジョーンの内部状態を取得する。
	/// </summary>
	/// <value>ジョーンの内部状態</value>
	public JheonState State { get; private set; }

	/// <summary>
	/// 起動時処理を行う。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// 関連コンポーネント取得
		this.iconController = GetComponent<ResidentIconController>();
		
		// ジョーンのデータとショップを取得
		this.jheonData = LSGameManager.GameContext.Street.PlayerJheon;
		// Only the first JheonsShop building is used. jheonsShop stays null if there is no such
		// building or it has no object.
		PlayerBuildingSet playerBuildings = LSGameManager.GameContext.Street.PlayerBuildings;
		PlayerBuilding jheonShopBuilding = playerBuildings.GetByBuildingId(buildings_id.JheonsShop).FirstOrDefault();
		if (jheonShopBuilding != null) {
			GameObject jheonsShopObj = jheonShopBuilding.BuildingObject;
			if (jheonsShopObj != null) {
				jheonsShop = jheonsShopObj.GetComponent<JheonsShopController>();
			}
		}

		// リセット
		LSGameManager gameManager = LSGameManager.Instance;
		// Removed again in Reset, which runs from both OnGameReseting and OnDestroy.
		gameManager.OnGameReseting += this.OnGameReseting;
	}

	/// <summary>
	/// 毎更新時処理を行う。
	/// </summary>
	private void Update()
	{
		// グライダーに乗ってジョーンが飛んでいる時
		if (this.ridingOnGlider && this.glider != null) {
			// グライダーに追従する
			this.transform.localPosition = this.glider.transform.localPosition + this.offsetOnGlider;
		}
		
		// アニメーション更新
		this.UpdateAnimation();
	}

	/// <summary>
	/// 開始時処理を行う。
	/// </summary>
	/// <returns>処理内容。</returns>
	protected override IEnumerator Start()
	{
		// ジョーンはお店から歩き出すので、位置を修正しておく
		Vector3 pos = transform.localPosition;
		// Only x is taken from the shop, so Jheon keeps his own y and z.
		pos.x = jheonsShop.transform.localPosition.x;
		this.transform.localPosition = pos;
			
		// Both branches show the same icon with the same one-time handler. Only the starting state
		// differs, and the state decides what a tap does.
		if (this.jheonData.CanAcquireWonItem) {
				
			this.iconController.Activate(ResidentIconType.JheonHelp);
			this.iconController.AddOneTimeTappedDelegate(ResidentIconType.JheonHelp, OnHelpIconTapped);

			this.State = JheonState.Returned;
		}
		else {
				
			this.iconController.Activate(ResidentIconType.JheonHelp);
			this.iconController.AddOneTimeTappedDelegate(ResidentIconType.JheonHelp, OnHelpIconTapped);

			this.State = JheonState.Hello;
		}
		
		// Returning the base enumerator lets Unity run the base class's Start coroutine after this
		// setup.
		return base.Start();
	}

	/// <summary>
	/// アニメーションを更新する。
	/// </summary>
	private void UpdateAnimation()
	{
		// Only the glider-related states force a motion every frame. In other states the motion is
		// left to whatever else sets it.
		switch (this.State) {
		case JheonState.WaitingGlider:
			this.sprite.SetBaseMotion(CharacterMotionType.Found);
			this.sprite.SetSpeed(1.0f);
			break;
		case JheonState.RidingOnGlider:
			this.sprite.SetBaseMotion(CharacterMotionType.Wait);
			this.sprite.SetSpeed(1.0f);
			this.sprite.SetHFlip(Vector3.right);
			break;
		}
	}

	/// <summary>
	/// アクションを開始した時の処理
	/// </summary>
	public override void AimArchived(CharacterMovingAim aim){
		// Only the Hello aim advances the state. Other completed aims leave it unchanged.
		if(aim is JheonHelloAim){
			// JheonHelloだったら最初の移動開始
			this.State = JheonState.Strolling;
		}
	}
	
	/// <summary>
	/// 行動タイプを決定する。
	/// </summary>
	/// <returns>行動タイプ。</returns>
	protected override CharacterMovingAim DecideMovingAim()
	{		
		// None, WaitingGlider and RidingOnGlider return null, so no aim is created for them.
		switch (this.State) {
		case JheonState.Hello:
			return new JheonHelloAim();
		case JheonState.Strolling:
			return new JheonStrollingAim(this.jheonsShop);
		case JheonState.Returned:
			return new JheonWaitAfterReturnAim();
		default:
			return null;
		}
	}

	/// <summary>
	/// ジョーンをタップした際の処理。
	/// </summary>
	private void OnClick()
	{
		// ランダム等再生ボイス
		SoundManager.Instance.PlayRandomVoice();
	}

	/// <summary>
	/// ヘルプボタンをタップした際の処理。
	/// </summary>
	private void OnHelpIconTapped(object sender, ResidentIconEventArgs e)
	{
		// In any state other than Strolling or Returned, the tap does nothing except hide the icon
		// below.
		switch (this.State) {
		case JheonState.Strolling:
			this.jheonData.RequestHelp();
			this.ShowRequestHelpConversation();
			break;
		case JheonState.Returned:
			Item wonItem;
			int wonQuantity;
            player_jheons_won_type wonType = this.jheonData.AcquireWonItem(out wonItem, out wonQuantity);
			this.ShowRewardPanel(wonType, wonItem, wonQuantity);
			break;
		}
		
		// The delegate was registered as one-time, and the icon is hidden after any tap, so each
		// visit allows a single help or reward interaction.
		this.iconController.Inactivate(ResidentIconType.JheonHelp, false);
	}

	/// <summary>
	/// 依頼ダイアログを表示する。
	/// </summary>
	private void ShowRequestHelpConversation()
	{
		LSJheonConversationPanel panel = SE9UIManager.CreateWindow<LSJheonConversationPanel>(string.Empty);
		panel.ConversationType = LSJheonConversationType.RequestHelp;
		panel.OnClose += this.OnRequestHelpConversationClosed;
		panel.Show();
	}

	/// <summary>
	/// 依頼中ダイアログが閉じられた時の処理
	/// </summary>
	private void OnRequestHelpConversationClosed()
	{
		// 依頼中ダイアログが閉じられたら、グライダーを呼ぶ。
		this.State = JheonState.WaitingGlider;
		// The state is set first so UpdateAnimation shows the Found motion while waiting. ResetAim
		// then re-decides the aim, which is null in WaitingGlider, so he stops strolling.
		this.CallGlider();
		
		this.ResetAim();
	}

	/// <summary>
	/// ジョーンズフィギュア獲得パネルを表示する。
	/// </summary>
    private void ShowRewardPanel(player_jheons_won_type wonType, Item wonItem, int wonQuantity)
	{
		LSJheonRewardPanel panel = SE9UIManager.CreateWindow<LSJheonRewardPanel>(string.Empty);
		panel.WonType = wonType;
		panel.WonItem = wonItem;
		panel.WonQuantity = wonQuantity;
		panel.OnClose += this.OnRewardPanelClosed;
		panel.Show();
	}

	/// <summary>
	/// フィギュア獲得パネルが閉じられたときの処理
	/// </summary>
	private void OnRewardPanelClosed()
	{
		this.ShowReceiveRewardConversation();
	}

	/// <summary>
	/// フィギュア獲得ダイアログを表示する。
	/// </summary>
	private void ShowReceiveRewardConversation()
	{
		LSJheonConversationPanel panel = SE9UIManager.CreateWindow<LSJheonConversationPanel>(string.Empty);
		panel.ConversationType = LSJheonConversationType.ReceiveReward;
		panel.OnClose += this.OnReceiveRewardConversationClosed;
		panel.Show();
	}

	/// <summary>
	/// 獲得ダイアログが閉じられたときの処理
	/// </summary>
	private void OnReceiveRewardConversationClosed()
	{
		// ジョーンを消す。
		this.State = JheonState.None;
		// Destroying triggers OnDestroy, which runs Reset.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// グライダーが目的地に到着した時の処理。
	/// </summary>
	/// <param name="glider">グライダーオブジェクト</param>
	private void OnGliderArrived(JheonsGlider glider)
	{
		// ジョーンをグライダーに乗せる。
		this.ridingOnGlider = true;
		// The glider calls this through SendMessage when it reaches him. Setting ridingOnGlider
		// makes Update follow the glider. The fly-away ends by raising the event that
		// OnGliderFlownAway is subscribed to.
		glider.FlyAwayElsewhere();
		this.State = JheonState.RidingOnGlider;
	}

	/// <summary>
	/// グライダーが目的地から飛び去った時の処理。
	/// </summary>
	/// <param name="glider">グライダーオブジェクト</param>
	private void OnGliderFlownAway(JheonsGlider glider)
	{
		// ジョーンをグライダーから下ろす。
		this.ridingOnGlider = false;

		// 使用済みのグライダーをプールに戻す。
		SE9PrefabObjectPool.SaveToPool(glider);
		glider = null;
		
		// ジョーンオブジェクトを消す。
		Destroy(this.gameObject);
	}

	/// <summary>
	/// ゲームを初期化しだした時の処理。
	/// <remarks>
	/// ゲーム状態を戻す。
	/// </remarks>
	/// </summary>
	private void OnGameReseting()
	{
		this.Reset();
	}

	/// <summary>
	/// オブジェクトが削除される時の処理
	/// <remarks>
	/// ゲーム状態を戻す。
	/// </remarks>
	/// </summary>
	private void OnDestroy()
	{
		this.Reset();
	}

	/// <summary>
	/// ゲーム状態を戻す。
	/// </summary>
	private void Reset()
	{
		// Cancels any pending Invoke calls on this component.
		this.CancelInvoke();
		
		// ゲーム状態のリセットコールバックを登録解除
		LSGameManager gameManager = LSGameManager.Instance;
		if (gameManager != null) {
			gameManager.OnGameReseting -= this.OnGameReseting;
		}

		// グライダーがプール内にないかもしれないので残っていたら回収
		if ((this.glider != null)
			&& (this.glider.gameObject != null)
			&& this.glider.gameObject.activeSelf
		) {
			SE9PrefabObjectPool.SaveToPool(this.glider);
		}
	}

	/// <summary>
	/// ジョーンのグライダーを呼び出す。
	/// </summary>
	private void CallGlider()
	{
		// プール作成
		if (this.gliderPool == null) {
			// The pool is created lazily from the prefab at gliderPrefabPath and reused on later
			// calls.
			JheonsGlider prefab = Resources.Load<GameObject>(this.gliderPrefabPath)
				.GetComponent<JheonsGlider>();
			this.gliderPool = SE9PrefabObjectPool.GetPool(prefab);
		}
		
		// インスタンス生成
		this.glider = this.gliderPool.GetUnder(transform.parent) as JheonsGlider;
		
		// The glider clears this handler itself when it is saved back to the pool, so a reused
		// glider does not call a destroyed Jheon.
		this.glider.OnFlownAwayElesewhere += OnGliderFlownAway;
		this.glider.FlyInTo(transform);
	}
}
