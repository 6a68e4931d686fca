using System.Collections;
using UnityEngine;

/// <summary>
/// 街に住んでいるキャラクターみたいな、シーンをうろうろしているキャラクターを制御するクラス。
/// </summary>
public class ResidentLikeNpcController : CharacterMoveControllerBase
{
	/// <summary>
	/// キャラクターの移動できる範囲。
	/// </summary>
	public const int MOVING_SECTION_RANGE = 7;

	/// <summary>
	/// タップ時制御用コンポーネント
	/// </summary>
	private LSPanelEvent panelEvent;
	
	/// <summary>
	/// キャラクター
	/// </summary>
	private ICharacter character;

	/// <summary>
	/// カーニバル
	/// </summary>
	private Carnival carnival;
	
	
	/// <summary>
	/// 起動時処理を行う。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// コンポーネント取得
		this.panelEvent = SE9UnityTools.GetOrAddComponent<LSPanelEvent>(this.gameObject);
		this.panelEvent.panelType = PanelType.ResidentPanel;
		// Set because the character is rendered through NGUI.
		this.panelEvent.useWithinNGUI = true;						// NGUIを使っているので設定。
		// Panel availability no longer depends on the ConstructionState.
		this.panelEvent.isAfterConstructionOrMoveOrReplace = false;	// ConstructionState判定で表示可否を決めるのをやめる。

		// キャラクターにバインド
		this.character = CharacterObjectManager.Instance.GetModel(this.gameObject);

		// 初期見えないように
		this.sprite.SetVisibility(false);
	}

	/// <summary>
	/// 開始時処理を行う。
	/// </summary>
	protected override IEnumerator Start()
	{
		// カーニバルオープン・閉店時のイベントハンドラを登録
		this.carnival = Carnival.Instance;
		// Unsubscribed in OnDestroy; carnival is set here, so an object destroyed before Start
		// never subscribed.
		this.carnival.OnCarnivalStateChanged += this.OnCarnivalStateChanged;
		
		// シーンに出現中にする通知先に登録する。
		this.RegisterToVisibilityNotifier();

		return base.Start();
	}

	/// <summary>
	/// 遅延更新時処理を行う。
	/// </summary>
	protected override void LateUpdate()
	{
		// 表示状態の更新
		this.UpdateSpriteVisibility();
	}

	/// <summary>
	/// 行動タイプを決定する。
	/// </summary>
	/// <returns>行動タイプ。</returns>
	protected override CharacterMovingAim DecideMovingAim()
	{
		return new ResidentStrollingAim(this.character, MOVING_SECTION_RANGE);
	}

	/// <summary>
	/// タップした際の処理。
	/// </summary>
	private void OnClick()
	{
		// キャラクター固有ボイス
		if(this.character != null){
			// NPCs play their own voice; any other character gets a random one.
			if(this.character is INpc){
				SoundManager.Instance.PlayNpcVoice(((INpc)this.character).CharacterId, 0.15f);
			}else{
				SoundManager.Instance.PlayRandomVoice();
			}
		}
	}

	/// <summary>
	/// カーニバルの状態が変わった時の処理
	/// </summary>
	/// <param name="open">カーニバルが開いているかどうか。</param>
	private void OnCarnivalStateChanged(bool open)
	{
		// Coroutines cannot start on an inactive object, so open events are ignored while the
		// object is hidden.
		if (open && this.gameObject != null && this.gameObject.activeInHierarchy) {
			// カーニバルが閉じるまで、スキップアニメーションを再生する
			StartCoroutine(
				this.sprite.PlayAnimationAndWaitUntil(
					CharacterMotionType.Skip,
					() => (this.carnival == null) || (!this.carnival.IsCarnivalOpen)
				)
			);
		}
	}

	/// <summary>
	/// オブジェクトが削除される時の処理。
	/// </summary>
	protected virtual void OnDestroy()
	{
		// カーニバルクローズのイベントハンドラの登録解除
		if (this.carnival != null) {
			this.carnival.OnCarnivalStateChanged -= this.OnCarnivalStateChanged;
		}
	}
}
