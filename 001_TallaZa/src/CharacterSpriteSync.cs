/*
 * Makes this object's SsSprite follow a target CharacterSprite, for example a UI copy of a
 * character in the game world. SyncAnimation runs when syncing starts on an already-started target
 * and again on each MotionChanged or OnRendererStatusChanged from the target. It shows a fixed
 * sleeping animation while the target's controller reports InHouse, hands off to SsSpriteSync
 * while the target is shown, and otherwise loads the target's current motion directly. In every
 * case the target's part sprites are copied over, and StopSync, also called on disable,
 * unsubscribes from the target.
 */
using UnityEngine;
using System;

/// <summary>
/// キャラクタースプライト間の動きを同期するためのクラス。
/// UI ↔ ゲーム世界 など。
/// </summary>
[RequireComponent(typeof(SsSpriteSync))]
public class CharacterSpriteSync : MonoBehaviour {
	private const CharacterMotionType ANIMATION_WHEN_IN_HOUSE	= CharacterMotionType.Sleep;
	
	/// <summary>
	/// どのアイテムのスプライトを他のスプライト上コピーしてくる参考にするか。
	/// </summary>
	private SsSpriteItemsToSync itemsToSync;
	
	/// <summary>
	/// スプライトを参考に動いていくやつの事。
	/// </summary>
	private CharacterSprite targetSprite;
	
	//参照先が家にいるかどうかの判定に使用する
	private CharacterMoveControllerBase targetCharacterController;
	
	private SsSpriteSync spriteSync;

	private void Awake () {
		spriteSync = GetComponent<SsSpriteSync>();
	}
	
	/// <summary>
	/// 指定されたキャラクターとの同期を開始する。
	/// </summary>
	/// <param name="target">ターゲットのキャラクター情報。</param>
	public void StartSync(ICharacter target, SsSpriteItemsToSync itemsToSync = null) {
		GameObject character = CharacterObjectManager.Instance.Get(target);
		// Without a GameObject for the character nothing is synced; the CharacterSprite overload
		// can be used instead.
		if (character == null) {
			SE9Logger.LogWarning("specified target game object not found...please try that specify target CharacterSprite directly.");
			return;
		}
		var targetSprite = character.GetComponent<CharacterSprite>();

		StartSync(targetSprite, itemsToSync);
	}

	/// <summary>
	/// 指定されたキャラクタースプライトとの同期を開始する。
	/// </summary>
	/// <param name="targetSprite">ターゲットのキャラクタースプライト参照。</param>
	public void StartSync(CharacterSprite targetSprite, SsSpriteItemsToSync itemsToSync = null) {
		this.targetSprite= targetSprite;
		this.targetCharacterController = targetSprite.GetComponent<CharacterMoveControllerBase>();
		this.itemsToSync = itemsToSync;
		
		// A target that has not started yet is synced first when it raises one of the events
		// subscribed below.
		if (targetSprite.IsStarted) {
			SyncAnimation();
		}
		
		targetSprite.MotionChanged += OnTargetAnimationChanged;
		targetSprite.OnRendererStatusChanged += OnTargetRendererStatusChanged;
	}

	public void Reset () {
		spriteSync.Reset();
	}
	
	/// <summary>
	/// 対象のキャラクタースプライトのモーションが変更された際に呼ばれる
	/// </summary>
	/// <param name="sprite">対象のキャラクタースプライト。</param>
	/// <param name="motion">変更後のモーション。</param>
	private void OnTargetAnimationChanged (CharacterSprite sprite, CharacterMotion motion) {
		SyncAnimation();
	}
	
	/// <summary>
	/// 対象のキャラクタースプライトの可視状態が変更された際に呼ばれる
	/// </summary>
	/// <param name="obj"></param>
	void OnTargetRendererStatusChanged (CharacterSprite obj) {
		SyncAnimation();
	}
	
	/// <summary>
	/// 参照元のスプライトに一致するようにアニメーションを調整する
	/// </summary>
	private void SyncAnimation () {
		var ss = GetComponent<SsSprite>();
		
		// Any earlier SsSpriteSync link is stopped before a mode is chosen.
		spriteSync.StopSync();

		// InHouse takes priority even when the target is shown.
		if (targetCharacterController!=null && targetCharacterController.InHouse) {
			// 家にいる場合は寝ています
			var anim = CharacterMotion.LoadBuiltinAnimation(ANIMATION_WHEN_IN_HOUSE);
			ss.Animation = anim;
		} else if (targetSprite.Shown) {
			spriteSync.StartSync(targetSprite.SsSprite, itemsToSync);
		} else {
			// targetSprite が非表示の場合でもアニメーション指定があれば、それは追従する
			var motion	= targetSprite.CurrentMotion;
			if (motion.IsNone) {
				ss.Animation = null;
			} else {
				// A hidden target's motion is still mirrored, with no forced reload.
				targetSprite.CurrentMotion.LoadSsAnimationTo(ss, false);
			}
		}
		
		// パーツは表示の必要がなくても追従する
		if (ss != null && ss.Animation != null) {
			foreach (CharacterPartOnSsSpriteType typeOnSs in Enum.GetValues(typeof(CharacterPartOnSsSpriteType))) {
				if (typeOnSs == CharacterPartOnSsSpriteType.BuiltinAnimations) {
					continue;
				}
				
				CharacterPartsChanger.ModifyCharacterParts(ss, typeOnSs, targetSprite.GetPart(typeOnSs));		
			}
		}
	}
	
	/// <summary>
	/// いちいち親のスプライト触るのめんどい
	/// </summary>
	public void Show() {
		renderer.enabled = true;
	}
	
	/// <summary>
	/// スプライトを捜査する親GameObject参照もめんどい
	/// ポーズするくらいなら非表示にしてしまう。
	/// </summary>
	public void Hide() {
		renderer.enabled = false;
	}

	private void OnDisable () {
		StopSync();
	}

	public void StopSync () {
		// Only unsubscribes; targetSprite and the SsSpriteSync link are left as they are.
		if (targetSprite != null) {
			targetSprite.MotionChanged -= OnTargetAnimationChanged;
			targetSprite.OnRendererStatusChanged -= OnTargetRendererStatusChanged;
		}
	}
}
