/*
 * Draws a character with an SsSprite built from swappable part sprites, and plays a looping base
 * motion with an optional temporary motion on top. Part sprites are kept in one field per
 * CharacterPartType. They are filled by SetPart directly or by a model's AttachPartsTo, and pushed
 * into the SsSprite by UpdatePartRender through CharacterPartsChanger. SetModel subscribes to
 * PartsChanged so that later model edits resync. Each LateUpdate turns the renderer, shadow and
 * balloon on only while visible and a motion is set, and the first enable loads the animation
 * lazily. Temporary motions come from the PlayAnimationAndWait coroutines and end through a
 * TemporaryMotionFinisher, which restores the base motion.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Serialization;


/// <summary>
/// キャラクター見た目を管理するクラス。
/// 現状の仕様は以下となります。
/// ・<see cref="SsSprite"/>を用いて画像表示・アニメーションを行います。
/// ・キャラクターのモデルが利用できる場合それを用いてパーツを初期化します。そうでない場合は外部からSetPartを利用してパーツをセットしていきます。
/// ・キャラクターの<see cref="UpdatePartsRender"/>を呼ぶとそのSpriteのアニメーションの中にある、名前のついたパーツオブジェクトにアタッチをします。
/// </summary>
public class CharacterSprite : MonoBehaviour
{
	/// <summary>
	/// Motion used to build baseMotion in Awake; FormerlySerializedAs keeps values saved under the
	/// older field name.
	/// </summary>
	[FormerlySerializedAs("initialAnimationType")][SerializeField] CharacterMotionType initialMotionType = CharacterMotionType.Wait;

	/// <summary>
	/// When true, Start and every LateUpdate reset the sprite transform's rotation to identity.
	/// </summary>
	[SerializeField] protected bool autoSetRotation = true;
	//初回のみ全体のアニメーション再生をロードする
	bool onceSetSsSpriteAnimation = false;
	
	/// <summary>
	/// キャラクターのモデル。nullになることもあるためnullの場合は対応しておくこと。
	/// 基本的にNPCか客がここに入ります。
	/// </summary>
	protected ICharacterPartsContainer model;
	
	/// <summary>
	/// キャラクターの本体。アニメーションのクリアを行いたい場合は<see cref="SsSprite#ClearAnimation"/>を呼んでください。
	/// 見た目の変更は<see cref="Loop"/>でループ変更ができます。
	/// </summary>
	public SsSprite SsSprite { get{ return ssSprite; } }
	/// <summary>
	/// If left unassigned in the inspector, Awake finds or adds an SsSprite on this GameObject.
	/// </summary>
	[SerializeField] private SsSprite ssSprite = null;
	
	/// <summary>
	/// SsSpriteを左右反転します。
	/// モンスターの向きによって使い分けてください。
	/// </summary>
	[SerializeField] protected bool isHFliped = false;
	
	/// <summary>
	/// Read every LateUpdate; a change forces UpdateRenderingActive to reapply state so the shadow
	/// follows even if the renderer state itself did not change.
	/// </summary>
	public bool visibleShadow = true;
	
	/// <summary>
	/// Combined with CurrentMotion in UpdateRenderingActive, so SetVisibility only takes effect on
	/// the next LateUpdate.
	/// </summary>
	private bool visible = true;

	/// <summary>
	/// Looping motion shown whenever no temporary motion is active.
	/// </summary>
	CharacterMotion baseMotion;
	/// <summary>
	/// Temporary motion that overrides baseMotion while it is not None.
	/// </summary>
	CharacterMotion tmpMotion;
	/// <summary>
	/// Handle for the current temporary motion; replaced or revoked when an overwriting temporary
	/// motion starts.
	/// </summary>
	TemporaryMotionFinisher tmpMotionFinisher;

	/// <summary>最後にUpdateSsMotionした際に使用したモーションを保持しておく。</summary>
	CharacterMotion lastUpdateMotion;

	/// <summary>
	/// Chooses the closed or opened eye sprites in GetPart(CharacterPartOnSsSpriteType).
	/// </summary>
	protected bool eyeClosed = false;

	/// <summary>
	/// The temporary motion wins while set: base Wait plus temporary X gives X, and once the
	/// finisher clears tmpMotion it gives Wait again.
	/// </summary>
	public CharacterMotion CurrentMotion { get { return (!tmpMotion.IsNone) ? tmpMotion : baseMotion; } }
	
	/// <summary>
	/// SsSprite の RendererがenableならTrue
	/// </summary>
	public bool Shown { get { return ssSprite.renderer.enabled; } }
	
	/// <summary>
	/// Raised with CurrentMotion after a visible motion change, and also when SetSpeed changes the
	/// playback rate.
	/// </summary>
	public event Action<CharacterSprite, CharacterMotion> MotionChanged;
	/// <summary>
	/// Raised only when UpdateRenderingActive actually applies renderer state, either on a change
	/// or when forced.
	/// </summary>
	public event Action<CharacterSprite> OnRendererStatusChanged;
	
	/// <summary>
	/// キャラクターモデルを返します...がnullの場合は初期化されていない、など色々考えられえます。
	/// キャラクターモデルを初期化したい場合は<see cref="CharacterSprite#SetModel"/>をお使いください。
	/// </summary>
	public ICharacterPartsContainer Model {
		get { return model; } 
	}

	/// <summary>
	/// 現在のアニメーションのフレームを返す。
	/// アニメーションを変更するまでこの数値はリセットされないことに注意。
	/// </summary>
	public float Frame {
		get {
			return ssSprite.AnimFrame;
		}
		
		set {
			ssSprite.AnimFrame = value;
		}
	}

	/// <summary>
	/// SsSpriteをループさせる場合はTrue、一回だけアニメーションさせる場合はFalseを設定してください。
	/// </summary>
	public bool Loop {
		get {
			// A PlayCount of 0 means endless looping; any other count, 1 included, reads as not
			// looping.
			return ssSprite.PlayCount == 0;
		}
		
		set {
			// Play is called right after so the new count applies to the running animation.
			ssSprite.PlayCount = value ? 0 : 1;
			ssSprite.Play();			
		}
	}

	/// <summary>
	/// <see cref="UnityEngine.MonoBehaviour.Start"/>が呼ばれているか。
	/// </summary>
	public bool IsStarted { get; protected set; }
	
	/// <summary>
	/// キャラクターのしっぽのスプライト
	/// 使わなくても動作するようにしておくように。
	/// </summary>
	protected ISpriteImage tail;

	
	/// <summary> see <see cref="CharacterPartType.EarOrHatFront"/> </summary>
	protected ISpriteImage earOrHatFront;
	/// <summary> see <see cref="CharacterPartType.EarOrHatBack"/> </summary>
	protected ISpriteImage earOrHatBack;
	/// <summary> see <see cref="CharacterPartType.SleeveFront"/> </summary>
	protected ISpriteImage sleeveFront;
	/// <summary> see <see cref="CharacterPartType.SleeveBack"/> </summary>
	protected ISpriteImage sleeveBack;
	/// <summary> see <see cref="CharacterPartType.ShirtFront"/> </summary>
	protected ISpriteImage shirtFront;
	/// <summary> see <see cref="CharacterPartType.ShirtBack"/> </summary>
	protected ISpriteImage shirtBack;
	/// <summary> see <see cref="CharacterPartType.Pants"/> </summary>
	protected ISpriteImage pants;
	/// <summary> see <see cref="CharacterPartType.BottomFront"/> </summary>
	protected ISpriteImage bottomFront;
	/// <summary> see <see cref="CharacterPartType.BottomBack"/> </summary>
	protected ISpriteImage bottomBack;
	/// <summary> see <see cref="CharacterPartType.Item"/> </summary>
	protected ISpriteImage item;
	/// <summary> see <see cref="CharacterPartType.Reserve"/> </summary>
	protected ISpriteImage reserve;
	/// <summary> see <see cref="CharacterPartType.ShoesFront"/> </summary>
	protected ISpriteImage shoesFront;
	/// <summary> see <see cref="CharacterPartType.ShoesBack"/> </summary>
	protected ISpriteImage shoesBack;
	/// <summary> see <see cref="CharacterPartType.Mask"/> </summary>
	protected ISpriteImage mask;
	/// <summary> see <see cref="CharacterPartType.Drop"/> </summary>
	protected ISpriteImage drop;
	/// <summary> see <see cref="CharacterPartType.HandFront"/> </summary>
	protected ISpriteImage handFront;
	/// <summary> see <see cref="CharacterPartType.HandBack"/> </summary>
	protected ISpriteImage handBack;
	/// <summary> see <see cref="CharacterPartType.FaceBack"/> </summary>
	protected ISpriteImage faceBack;
	/// <summary> see <see cref="CharacterPartType.Head"/> </summary>
	protected ISpriteImage head;
	/// <summary> see <see cref="CharacterPartType.FootFront"/> </summary>
	protected ISpriteImage footFront;
	/// <summary> see <see cref="CharacterPartType.FootBack"/> </summary>
	protected ISpriteImage footBack;
	/// <summary> see <see cref="CharacterPartType.LegFront"/> </summary>
	protected ISpriteImage legFront;
	/// <summary> see <see cref="CharacterPartType.LegBack"/> </summary>
	protected ISpriteImage legBack;
	/// <summary> see <see cref="CharacterPartType.Body"/> </summary>
	protected ISpriteImage body;
	/// <summary> see <see cref="CharacterPartType.FaceFront"/> </summary>
	protected ISpriteImage faceFront;
	/// <summary> see <see cref="CharacterPartType.FaceFrontSad"/> </summary>
	protected ISpriteImage faceFrontSad;
	/// <summary> see <see cref="CharacterPartType.EyeFrontOpened"/> </summary>
	protected ISpriteImage eyeFrontOpened;
	/// <summary> see <see cref="CharacterPartType.EyeFrontClosed"/> </summary>
	protected ISpriteImage eyeFrontClosed;
	/// <summary> see <see cref="CharacterPartType.EyeBackOpened"/> </summary>
	protected ISpriteImage eyeBackOpened;
	/// <summary> see <see cref="CharacterPartType.EyeBackClosed"/> </summary>
	protected ISpriteImage eyeBackClosed;

	/// <summary>
	/// 吹き出し
	/// </summary>
	public Balloon balloonPrefab;
	/// <summary>
	/// Live balloon instance created by AddBalloon; null when none exists, and ReleaseBalloon sets
	/// it back to null.
	/// </summary>
	public Balloon balloon;

	/// <summary>
	/// Activated only while the renderer is enabled and visibleShadow is true.
	/// </summary>
	public UnityEngine.GameObject shadow;

	/// <summary>
	/// When true, SetModel swaps an INpc model for the active street's per-character custom parts
	/// container.
	/// </summary>
	public bool usesUserCustomPartsIfModelIsNpc;

	// キャッシュ
	Transform spriteTrans;
	
	/// <summary>
	/// 初回起動時にRenderingを有効になったかどうかというフラグ
	/// </summary>
	bool onceRendererEnabled = false;

	/// <summary>
	/// Shadow表示が変わったかどうかを監視しておくやつ
	/// </summary>
	bool lastVisibleShadow = false;
	/// <summary>
	/// 前回更新時にアクティブだったかどうかのフラグ
	/// アクティブだったかどうかはMotionが有効か無効かでチェックすること
	/// </summary>
	bool lastEnableRenderer = false;
	
	/// <summary>
	/// 今見えているスプライト画像が右向きかどうか
	/// </summary>
	public bool IsDirectRightSide {
		get { return isHFliped; }
	}
	
	
	// ---------------------------------------------------------------------
	protected virtual void Awake() {
		if (ssSprite == null) {
			// Only runs when no SsSprite was assigned, so an inspector reference is kept.
			ssSprite = gameObject.GetOrAddComponent<SsSprite>();
		}
		
		// Looping is the default; PlayAnimationAndWait temporarily sets 1 and restores 0.
		ssSprite.PlayCount = 0;
		
		baseMotion = new CharacterMotion(initialMotionType);
		// No temporary motion at start, so CurrentMotion is the base motion.
		tmpMotion = CharacterMotion.None;
		
		ShopperBase shopper = GetComponent<ShopperBase>();
		if (shopper != null) {
			// Characters that also carry a ShopperBase get a random shop accessory after a
			// successful purchase, via OnShoppingDone.
			shopper.ShoppingDoneEvent += OnShoppingDone;
		}
		
		// Cached for UpdateRotation, which runs every LateUpdate.
		spriteTrans = ssSprite.transform;
	}
	
	protected virtual void Start () {
		
		if (autoSetRotation) {
			UpdateRotation();
		}
		
		// The model is looked up only if SetModel was not already called before Start.
		if (model == null) {
			ICharacter characterModel = CharacterObjectManager.Instance.GetModel(gameObject);
			if (characterModel != null) {
				this.SetModel(characterModel);
			}
		}
		// Set after SetModel, so parts attached above are only stored; they reach the renderer
		// when UpdateSsSpriteMotion later calls UpdatePartsRender.
		IsStarted = true;
		
		StartRepeatingBlink();
		
		// lastEnableRenderer starts false, so a visible character with a motion gets its renderer
		// enabled and its animation loaded here.
		UpdateRenderingActive();
		
		// 以前からアニメーションする予定だった場合は最初にアニメーションさせておく
		if (onceSetSsSpriteAnimation){
			// True whenever an animation has been loaded by now, including by the call just above,
			// so the SsSprite is updated right away.
			ssSprite.UpdateAlways();
		}
	}
	
	public virtual void LateUpdate() {
		
		if (autoSetRotation) {
			UpdateRotation();
		}
		
		bool forceUpdate = false;
		// lastVisibleShadow starts false, so with visibleShadow true the first LateUpdate forces
		// an update.
		if (lastVisibleShadow != visibleShadow) {
			forceUpdate = true;
			lastVisibleShadow = visibleShadow;
		}
		
		UpdateRenderingActive(forceUpdate);
	}
	
	void UpdateRotation() {
		// Compares before assigning so the transform is not written when it is already upright.
		if (spriteTrans.rotation != Quaternion.identity) {
			spriteTrans.rotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// 描画を行うかどうかの状態を最後に更新した経過に基づき切り替えます。
	/// 描画を行わない条件は以下です。
	/// ・<see cref="visible" />が無効
	/// ・<see cref="CurrentMotion" />がNone（アニメーションが設定されていない）
	/// </summary>
	/// <param name="force">if set to <c>true</c> [force].</param>
	void UpdateRenderingActive(bool force = false) {
		// Example: visible is true but CurrentMotion is None, so the result is false and
		// everything is hidden.
		bool newEnableRenderer = this.visible && (! CurrentMotion.IsNone);
		bool isChanged = false;
	
		// Nothing is applied unless the state changed or is forced; a character that stays hidden
		// from the start never has its renderer touched here.
		if (force || newEnableRenderer != lastEnableRenderer) {
			
			// Disabling the component as well as its renderer means Unity stops calling the
			// SsSprite's update methods while it is hidden.
			ssSprite.renderer.enabled = ssSprite.enabled = newEnableRenderer;
			
			if(shadow != null)
			{
				if (newEnableRenderer){
					shadow.SetActive(visibleShadow);	// consider visibility of shadow
				}else{
					// Hidden together with the sprite regardless of visibleShadow.
					shadow.SetActive(false);	// always invisible which equal to other sprite parts
				}
			}
			
			if (this.balloon != null) {
				this.balloon.isVisible = newEnableRenderer;
			}

			lastEnableRenderer = newEnableRenderer;
			isChanged = true;
		}
		
		if (newEnableRenderer) {
			// From now on SetBaseMotion, SetTemporaryMotion and OnEnable load animations
			// immediately instead of waiting.
			onceRendererEnabled = true;
			
			// アニメーションを初めて
			if (onceSetSsSpriteAnimation == false) {
				// Lazy first load: motions set before the renderer was ever enabled are only
				// applied here.
				UpdateSsSpriteMotion();
			}
		}
		
		// change activation status
		if (isChanged && OnRendererStatusChanged != null) {
			OnRendererStatusChanged(this);
		}
	}
	
	/// <summary>
	/// キャラクターの見た目の表示・非表示を切り替えます。
	/// </summary>
	public void SetVisibility(bool visible) {
		// Only stored; UpdateRenderingActive applies it on the next LateUpdate.
		this.visible = visible;
	}
	
	/// <summary>
	/// キャラクターのモデルをセットし、パーツを設定します。
	/// パーツを更新する場合は、キャラクターの<see cref="AttachModelParts"/>もしくは<see cref="Model#AttachPartsTo"/>を用いてください。
	/// </summary>
	/// <param name="model">
	/// モデルクラス。nullを指定するとすべてのパーツが外される。
	/// </param>
	public void SetModel(ICharacterPartsContainer model, bool sync = true) {		
		if (this.model != null) {
			// The previous model stops driving this sprite before the parts are replaced.
			this.model.PartsChanged -= OnModelPartsChanged;
		}

		// Clears every part and destroys the balloon immediately, so a null model leaves the
		// character with no parts at all.
		ResetParts();

		// ユーザーのtatemono in street の他人の家だったら、プレイヤーの熊の服を実際に着せちゃう
		INpc npc = model as INpc;
		if (npc != null && this.usesUserCustomPartsIfModelIsNpc) {
			// Replaces the parameter, so the custom container, not the NPC, is stored and
			// subscribed below.
			model = LSGameManager.GameContext.ActiveStreet.PlayerNpcCustomParts.GetOrCreate(npc.CharacterId);
		}

		this.model = model;
		AttachModelParts();

		// モデルと見た目を同期して、以降モデルに変更が起こる度に見た目も同期するようにしておく。
		if (sync && (this.model != null)) {
			// With sync false the parts are attached once and later model changes are ignored.
			this.model.PartsChanged += OnModelPartsChanged;
		}
	}

	/// <summary>
	/// 現在の<see cref="CharacterModel"/>をモデルとしてこのキャラクターのパーツとして設定します。
	/// </summary>
	/// <seealso cref="SetModel"/>の挙動と若干違うのでご注意。
	/// こちらは既存のパーツを一切消さず、<see cref="CharacterModel"/>の設定で影響を受けているパーツを更新するのみにとどまります。
	/// つまり、以下過程となることを想定しています。
	/// 現在のパーツ -> <see cref="CharacterModel"/>の参照情報で追加や修正等 -> 現在のParts（本体は<see cref="ssSprite"/>）に追加したパーツを設定
	/// 必ず<see cref="SetModel"/> が先に起こり、パーツ更新が呼ばれることを強く意識してください。
	/// </summary>
	protected virtual void AttachModelParts() {
		if (model != null) {
			// Passes true, whereas SyncWithModel passes false for change-driven resyncs.
			model.AttachPartsTo(this, true);
		}
	}
	
	/// <summary>
	/// キャラクターの今のアニメーションを切り替える
	/// </summary>
	public bool SetBaseMotion(CharacterMotionType type) {
		CharacterMotion motion = new CharacterMotion(type);
		// Builds a CharacterMotion from the type and defers to the overload below.
		return SetBaseMotion(motion);
	}

	/// <summary>
	/// キャラクターの今のアニメーションを切り替える
	/// </summary>
	public virtual bool SetBaseMotion(CharacterMotion motion) {
		// Setting the motion already in use returns false with no reload and no event.
		if (this.baseMotion == motion) {
			return false;
		}

		this.baseMotion = motion;

		// Before the first enable the motion is only stored and loads lazily in
		// UpdateRenderingActive.
		if (onceRendererEnabled) {
			UpdateSsSpriteMotion();
		}

		// A base change hidden under a temporary motion raises no event here; the finisher raises
		// it when the base motion reappears.
		if (tmpMotion.IsNone) {
			OnMotionChanged();
		}

		return true;
	}

	TemporaryMotionFinisher SetTemporaryMotion(CharacterMotionType type, bool overwrite = false) {
		CharacterMotion motion = new CharacterMotion(type);
		// Wraps the type in a CharacterMotion and defers to the overload below.
		return SetTemporaryMotion(motion, overwrite);
	}

	/// <summary>
	/// 一時的にキャラクターのアニメーションを切り替える
	/// 完了後に finisher の RequestFinish を呼ぶこと。
	/// 一時モーションにしている間に他のアニメーションにしたいときは既存の一時モーションを Revoke() する
	/// </summary>
	/// <returns>The temporary motion.</returns>
	/// <param name="newMotion">New motion.</param>
	TemporaryMotionFinisher SetTemporaryMotion(CharacterMotion newMotion, bool overwrite = false) {
		CharacterMotion oldMotion = this.tmpMotion;

		if (newMotion.IsNone) {
			// A None motion starts nothing; callers get null and skip waiting.
			return null;
		}

		// 何かの一時モーションの再生中。
		if (! oldMotion.IsNone) {
			// 再生途中に上書きを禁止されていたので何もしない。
			if (! overwrite) {
				// The running temporary motion keeps playing and the caller gets null.
				return null;
			}

			// 再生途中に上書きが容認されているので、そのモーションの再生予約は破棄する。
			if (tmpMotionFinisher != null) {
				// Revoking stops the old finisher's later RequestFinish from clearing the new
				// temporary motion.
				tmpMotionFinisher.Revoke();
				tmpMotionFinisher = null;
			}
		}

		this.tmpMotion = newMotion;
		this.tmpMotionFinisher = new TemporaryMotionFinisher(this);

		if (onceRendererEnabled) {
			UpdateSsSpriteMotion();
		}

		// Always raised, because the new temporary motion is now CurrentMotion.
		OnMotionChanged();

		return this.tmpMotionFinisher;
	}

	protected void UpdateSsSpriteMotion() {
		// Same selection as CurrentMotion.
		CharacterMotion motion = (! tmpMotion.IsNone) ? tmpMotion : baseMotion;

		if (! motion.IsNone) {
			// Load anim
			bool forceReloadSamePlayingAnim = false;

			if (motion.BuiltinType == CharacterMotionType.SalomeBroom || lastUpdateMotion.BuiltinType == CharacterMotionType.SalomeBroom) {
				// Entering or leaving SalomeBroom reloads the animation even if it is already
				// playing; UpdatePartRender skips parts during SalomeBroom, so this reload plus
				// UpdatePartsRender puts the parts back afterwards.
				forceReloadSamePlayingAnim = true;
			}

			if (! motion.LoadSsAnimationTo(ssSprite, forceReloadSamePlayingAnim)) {
				// A failed load is only logged; the flags, flip and part updates below still run.
				Debug.LogWarning("Failed to load animation");
			}

			// Unblocks UpdatePartsRender and UpdatePartRender, which return early until an
			// animation has been loaded.
			onceSetSsSpriteAnimation = true;

			// Flip and playback are reapplied on every load.
			ssSprite.hFlip = isHFliped;
			ssSprite.Play();

			if (balloon != null) {
				this.balloon.hFlip = isHFliped;
			}

			// Writes the current part sprites onto the freshly loaded animation.
			UpdatePartsRender();
		}

		// Recorded even when None, so the next call can detect a change into or out of
		// SalomeBroom.
		lastUpdateMotion = motion;
	}

	protected void OnMotionChanged() {
		if (this.MotionChanged != null) {
			this.MotionChanged(this, CurrentMotion);
		}
	}

	public IEnumerator PlayAnimationAndWait(CharacterMotionType type, bool overwrite = false) {
		// Refreshes renderer state first so a visible character loads its animation before the
		// temporary motion is applied.
		this.UpdateRenderingActive();
		TemporaryMotionFinisher finisher = this.SetTemporaryMotion(type, overwrite);
		
		if (finisher != null) {
			// アニメーションを一回のみのアニメーションに変更し、最後まで通す。
			ssSprite.ResetAnimationStatus();
			ssSprite.PlayCount = 1;
			
			// Also stops waiting if the sprite is destroyed or disabled; OnDisable finishes the
			// temporary motion by itself in that case.
			while (ssSprite != null && ssSprite.IsAnimationFinished() == false && ssSprite.enabled) {
				yield return null;
			}
			
			// アニメーションをループに戻す
			if (ssSprite != null)
				this.ssSprite.PlayCount = 0;
			// Restores the base motion unless an overwriting call revoked this finisher.
			finisher.RequestFinish();
		}
	}
	
	/// <summary>
	/// 一時的にアニメーション再生を行い、<see cref="durationSeconds"/> 秒待った後、元のアニメーションに戻します。
	/// </summary>
	public IEnumerator PlayAnimationAndWait(CharacterMotionType type, float durationSeconds, bool overwrite = false) {
		TemporaryMotionFinisher finisher = this.SetTemporaryMotion(type, overwrite);
		
		if (finisher != null) {
			// PlayCount is left unchanged, so the temporary motion loops for the whole duration.
			yield return new WaitForSeconds(durationSeconds);
			
			finisher.RequestFinish();
		}
	}

	public IEnumerator PlayAnimationAndWaitUntil(CharacterMotionType type, Func<bool> untilCond, bool overwrite = false) {
		TemporaryMotionFinisher finisher = this.SetTemporaryMotion(type, overwrite);
		
		if (finisher != null) {
			// Checked before the first yield, so a condition that is already true finishes on the
			// first step; otherwise it is polled once per frame.
			while (!untilCond()) {
				yield return null;
			}
			finisher.RequestFinish();
		}
	}

	/// <summary>
	/// 移動してきたベクトルに応じて反転を行うかを調整する
	/// </summary>
	/// <param name='movingVector'>
	/// Moving vector.
	/// </param>
	public void SetHFlip(Vector3 movingVector) {
		// x above 0 flips, x below 0 unflips, and exactly 0 keeps the current facing.
		if(movingVector.x > 0f) {
			SetHFlip(true);
		} else if(movingVector.x < 0f) {
			SetHFlip(false);
		}
	}

	/// <summary>
	/// キャラクターの向きを変更する
	/// 一回呼ぶとfalse or trueを選ぶまで設定は変わらない
	/// </summary>
	/// <param name="hFlipped">反転しているか</param>
	public void SetHFlip(bool hFlipped){
		// Applied to the sprite and balloon at once without reloading the animation;
		// UpdateSsSpriteMotion reapplies it on every load.
		isHFliped = hFlipped;
		
		if(balloon != null)balloon.hFlip = isHFliped;
		
		ssSprite.hFlip = isHFliped;
	}
	
	/// <summary>
	/// Enum values cached on first use and shared by all instances.
	/// </summary>
	private static CharacterPartOnSsSpriteType[] _allCharacterPartOnSsSpriteTypes;
	/// <summary>
	/// SsSprite が独自に値を保持しているスプライトオブジェクトを最新のものに更新する
	/// アニメーションの変更をしないのであまり重くないはず
	/// </summary>
	public void UpdatePartsRender()
	{
		// Nothing can be written into the SsSprite until an animation has been loaded.
		if (! onceSetSsSpriteAnimation) return;
		
		if (_allCharacterPartOnSsSpriteTypes == null) {
			_allCharacterPartOnSsSpriteTypes = (CharacterPartOnSsSpriteType[])Enum.GetValues(typeof(CharacterPartOnSsSpriteType));
		}
		
		// 全ての部位をレンダリングに反映させる
		foreach (CharacterPartOnSsSpriteType type in _allCharacterPartOnSsSpriteTypes) {
			// BuiltinAnimations is skipped; every other enum value goes to UpdatePartRender.
			if (type == CharacterPartOnSsSpriteType.BuiltinAnimations) {
				continue;
			}
			
			UpdatePartRender(type);
		}
	}

	/// <summary>
	/// 指定した部位のスプライトをレンダリングに反映させる
	/// </summary>
	/// <param name="typeOnSsSprite"></param>
	public virtual void UpdatePartRender(CharacterPartOnSsSpriteType typeOnSsSprite) {
		if (!onceSetSsSpriteAnimation) return;
		
		// おねむの時でも全く同じスプライトを使いやがるので、この時だけは無視しておく
		if (CurrentMotion.BuiltinType == CharacterMotionType.SalomeBroom) {
			return;
		}
		
		// The sprite may be null, and it is passed to ModifyCharacterParts as is.
		var sprite = GetPart(typeOnSsSprite);
		CharacterPartsChanger.ModifyCharacterParts(ssSprite, typeOnSsSprite, sprite);
	}

	/// <summary>
	/// ゲームオブジェクトからCharacterSpriteを呼ぶためにコンポーネントを呼ぶよ。
	/// </summary>
	/// <returns>
	/// The from character sprite.
	/// </returns>
	/// <param name="characterObject">
	/// Character object.
	/// </param>
	public static CharacterSprite Get(GameObject characterObject){
		// Returns null when the object has no CharacterSprite.
		return characterObject.GetComponent<CharacterSprite>();
	}

	/// <summary>
	/// 吹き出しをつける。
	/// </summary>
	/// <param name="balloonSprite">吹き出しのSprite</param>
	public void AddBalloon(ISpriteImage balloonSprite = null, ISpriteImage threadSprite = null) {
		// Needs a prefab; an existing balloon is neither replaced nor given the new images.
		if (balloonPrefab == null || balloon != null) {
			return;
		}

		if (onceSetSsSpriteAnimation == false) {
			// Ensures an animation is loaded before its HandFront part is looked up below.
			UpdateSsSpriteMotion();
		}

		SsPart part = this.SsSprite.GetPart(CharacterPartHelper.GetPartName(CharacterPartOnSsSpriteType.HandFront));
		// The HandFront part's transform becomes the parent of the PALM anchor the balloon
		// attaches to.
		var tr = part.CreateTransform();

		// An existing PALM child is reused, so repeated calls do not stack anchors.
		var child = tr.Find("PALM");
		var palm = (child == null) ? new GameObject("PALM") : child.gameObject;
		palm.transform.parent        = tr;
		// Anchor offset (35, -50, 0) in the hand's local space.
		palm.transform.localPosition = new Vector3(35f, -50f, 0f);
		palm.transform.localScale    = Vector3.one;

		if (this.balloon == null) {
			// ユーザが作成したわけではないので一応まだ破棄されない
			this.balloon = UnityEngine.Object.Instantiate(this.balloonPrefab) as Balloon;
			this.balloon.transform.parent = this.ssSprite.transform;
			this.balloon.transform.localScale = Vector3.one;
			this.balloon.gameObject.layer = this.gameObject.layer;
		}
		
		this.balloon.palm = palm;
		this.balloon.sprite = this;
		this.balloon.hFlip = isHFliped;

		// Shown at once; UpdateRenderingActive overrides this when the renderer state next
		// changes.
		this.balloon.isVisible = true;

		this.balloon.SetSpriteImage(balloonSprite, threadSprite);
	}

	/// <summary>
	/// 吹き出しを解放する。
	/// </summary>
	public void ReleaseBalloon(bool immediate = false) {
		// Nothing to release when there is no balloon or its object is gone.
		if (this.balloon == null
		    || this.balloon.gameObject == null) {
			return;
		}

		if (immediate) {
			GameObject.Destroy(this.balloon.gameObject);
		} else {
			// Without immediate, the balloon's FlyOut handles its own exit.
			this.balloon.FlyOut();
		}

		// Cleared either way so AddBalloon can create a fresh balloon.
		this.balloon = null;
	}
	
	/// <summary>
	/// モデルにのっとって見た目を更新する。
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnModelPartsChanged(ICharacterPartsContainer sender) {
		// The sender is ignored; the current model is always used.
		SyncWithModel();
	}

	/// <summary>
	/// 今のモデルを元に見た目を再構築する。
	/// </summary>
	public void SyncWithModel() {
		if (model != null) {
			// Reattaches parts from the current model; nothing happens when there is none.
			model.AttachPartsTo(this, false);
		}
	}

	/// <summary>
	/// Method name used by the string-based InvokeRepeating and IsInvoking, so it must match Blink.
	/// </summary>
	protected const string INVOKE_BLINK = "Blink";
	[SerializeField] protected float blinkIntervalSeconds = 8f;
	[SerializeField] protected float blinkDurationSeconds = 0.2f;
	protected void StartRepeatingBlink() {
		// Start and OnEnable both call this, and the check avoids a second repeating invoke.
		if (this.IsInvoking(INVOKE_BLINK)) {
			return;
		}

		this.OpenEye();
		// The first blink comes after a random delay between 0 and the interval, so characters do
		// not all blink together.
		this.InvokeRepeating(INVOKE_BLINK, UnityEngine.Random.Range(0f, this.blinkIntervalSeconds), this.blinkIntervalSeconds);
	}

	protected void Blink() {
		// A blink already in progress is not restarted.
		if (this.eyeClosed) {
			return;
		}

		this.CloseEye();
		// Reopens after blinkDurationSeconds, with OpenEye invoked by name.
		this.Invoke("OpenEye", this.blinkDurationSeconds);
	}

	public void CloseEye() {
		// A character lacking either closed-eye sprite never closes its eyes.
		if (GetPart(CharacterPartType.EyeFrontClosed) == null
		    || GetPart(CharacterPartType.EyeBackClosed) == null) {
			return;
		}

		this.eyeClosed = true;
		// Both eye slots are rerendered so GetPart picks the closed variants.
		this.UpdatePartRender(CharacterPartOnSsSpriteType.EyeFront);
		this.UpdatePartRender(CharacterPartOnSsSpriteType.EyeBack);
	}

	public void OpenEye() {
		// Guards a delayed OpenEye invoke arriving for a destroyed object.
		if (this.gameObject == null) {
			return;
		}

		this.eyeClosed = false;
		this.UpdatePartRender(CharacterPartOnSsSpriteType.EyeFront);
		this.UpdatePartRender(CharacterPartOnSsSpriteType.EyeBack);
	}

	/// <summary>
	/// スプライトアニメーションの再生レートを変更する。
	/// </summary>
	/// <param name='speed'>再生レート。1.0でデフォルト。</param>
	public void SetSpeed(float speed) {
		// Only a real change updates the rate and raises MotionChanged, so listeners such as
		// CharacterSpriteSync resync.
		if (ssSprite.Speed != speed) {
			ssSprite.Speed = speed;
			OnMotionChanged();
		}
	}
	
	/// <summary>
	/// スプライトアニメーションを停止する
	/// </summary>
	public void Pause() {
		ssSprite.Pause();
	}

	protected void OnDestroy() {
		if (this.model != null) {
			// Stops the model from calling back into a destroyed sprite.
			this.model.PartsChanged -= OnModelPartsChanged;
		}
	}

	protected void OnEnable() {
		// Restarts blinking that OnDisable cancelled.
		this.StartRepeatingBlink();
		
		if (onceRendererEnabled) {
			// Reloads because a temporary motion ended during OnDisable clears tmpMotion without
			// reloading the animation.
			UpdateSsSpriteMotion();
		}
	}

	protected void OnDisable() {
		this.CancelInvoke(INVOKE_BLINK);

		if (tmpMotionFinisher != null) {
			// While disabling, isActiveAndEnabled is false, so RequestFinish clears the motion but
			// skips the reload.
			tmpMotionFinisher.RequestFinish();
			tmpMotionFinisher = null;
		}
	}

	/// <summary>
	/// スプライトを取得する。
	/// 変更していない場合は null を返す。
	/// </summary>
	public ISpriteImage GetPart(CharacterPartType type) {
		// Returns the stored field, which is null until a sprite is set.
		switch (type) {
		case CharacterPartType.EarOrHatFront:		return this.earOrHatFront;
		case CharacterPartType.EarOrHatBack:		return this.earOrHatBack;
		case CharacterPartType.SleeveFront:			return this.sleeveFront;
		case CharacterPartType.SleeveBack:			return this.sleeveBack;
		case CharacterPartType.ShirtFront:			return this.shirtFront;
		case CharacterPartType.ShirtBack:			return this.shirtBack;
		case CharacterPartType.Pants:				return this.pants;
		case CharacterPartType.BottomFront:			return this.bottomFront;
		case CharacterPartType.BottomBack:			return this.bottomBack;
		case CharacterPartType.Item:				return this.item;
		case CharacterPartType.Reserve:				return this.reserve;
		case CharacterPartType.ShoesFront:			return this.shoesFront;
		case CharacterPartType.ShoesBack:			return this.shoesBack;
		case CharacterPartType.Mask:				return this.mask;
		case CharacterPartType.Drop:				return this.drop;
		case CharacterPartType.HandFront:			return this.handFront;
		case CharacterPartType.HandBack:			return this.handBack;
		case CharacterPartType.FaceBack:			return this.faceBack;
		case CharacterPartType.Head:				return this.head;
		case CharacterPartType.FootFront:			return this.footFront;
		case CharacterPartType.FootBack:			return this.footBack;
		case CharacterPartType.LegFront:			return this.legFront;
		case CharacterPartType.LegBack:				return this.legBack;
		case CharacterPartType.Body:				return this.body;
		case CharacterPartType.Tail:				return this.tail;
		case CharacterPartType.FaceFront:			return this.faceFront;
		case CharacterPartType.FaceFrontSad:		return this.faceFrontSad;
		case CharacterPartType.EyeFrontOpened:		return this.eyeFrontOpened;
		case CharacterPartType.EyeFrontClosed:		return this.eyeFrontClosed;
		case CharacterPartType.EyeBackOpened:		return this.eyeBackOpened;
		case CharacterPartType.EyeBackClosed:		return this.eyeBackClosed;
		default:
			// Types with no field, such as Undefined, log a warning and yield null.
			SE9Logger.LogWarning("unnown part type: " + type);
			return null;
		}
	}
	
	/// <summary>現在のモーションに適していればそれを返し、そうでなければデフォルトを返す。</summary>
	public ISpriteImage GetPart(CharacterPartOnSsSpriteType typeOnSsSprite) {
		CharacterPartType type;

		if (typeOnSsSprite == CharacterPartOnSsSpriteType.FaceFront) {
			// お化けの時だけ顔を変える。
			var needsFaceFrontSad = CurrentMotion.BuiltinType == CharacterMotionType.Plod;
			type = needsFaceFrontSad ? CharacterPartType.FaceFrontSad : CharacterPartType.FaceFront;

			// お化けの時の顔があるかどうか。存在チェック用
			if (type == CharacterPartType.FaceFrontSad) {
				// Falls back to the normal face when the sad sprite, its atlas, or the atlas entry
				// named by it is missing.
				if (faceFrontSad == null
				    || faceFrontSad.Atlas == null
				    || faceFrontSad.Atlas.GetSprite(faceFrontSad.Name) == null
				) {
					SE9Logger.LogWarning("sad face not found! please check AssetBundle.");
					type = CharacterPartType.FaceFront;
				}
			}
		} else if (typeOnSsSprite == CharacterPartOnSsSpriteType.EyeFront) {
			// eyeClosed picks the eye variant, which is how Blink swaps the eye sprites.
			type = eyeClosed ? CharacterPartType.EyeFrontClosed : CharacterPartType.EyeFrontOpened;
		} else if (typeOnSsSprite == CharacterPartOnSsSpriteType.EyeBack) {
			type = eyeClosed ? CharacterPartType.EyeBackClosed : CharacterPartType.EyeBackOpened;
		} else {
			// All other slots map one to one through CharacterPartHelper.
			type = CharacterPartHelper.TypeOnSsSprite2Type(typeOnSsSprite);
		}

		return GetPart(type);
	}

	/// <summary>スプライトを差し替える。</summary>
	public void SetPart(CharacterPartType type, ISpriteImage sprite) {
		switch (type) {
		case CharacterPartType.EarOrHatFront:		this.earOrHatFront = sprite;		break;
		case CharacterPartType.EarOrHatBack:		this.earOrHatBack = sprite;			break;
		case CharacterPartType.SleeveFront:			this.sleeveFront = sprite;			break;
		case CharacterPartType.SleeveBack:			this.sleeveBack = sprite;			break;
		case CharacterPartType.ShirtFront:			this.shirtFront = sprite;			break;
		case CharacterPartType.ShirtBack:			this.shirtBack = sprite;			break;
		case CharacterPartType.Pants:				this.pants = sprite;				break;
		case CharacterPartType.BottomFront:			this.bottomFront = sprite;			break;
		case CharacterPartType.BottomBack:			this.bottomBack = sprite;			break;
		case CharacterPartType.Item:				this.item = sprite;					break;
		case CharacterPartType.Reserve:				this.reserve = sprite;				break;
		case CharacterPartType.ShoesFront:			this.shoesFront = sprite;			break;
		case CharacterPartType.ShoesBack:			this.shoesBack = sprite;			break;
		case CharacterPartType.Mask:				this.mask = sprite;					break;
		case CharacterPartType.Drop:				this.drop = sprite;					break;
		case CharacterPartType.HandFront:			this.handFront = sprite;			break;
		case CharacterPartType.HandBack:			this.handBack = sprite;				break;
		case CharacterPartType.FaceBack:			this.faceBack = sprite;				break;
		case CharacterPartType.Head:				this.head = sprite;					break; 
		case CharacterPartType.FootFront:			this.footFront = sprite;			break;
		case CharacterPartType.FootBack:			this.footBack = sprite;				break;
		case CharacterPartType.LegFront:			this.legFront = sprite;				break;
		case CharacterPartType.LegBack:				this.legBack = sprite;				break;
		case CharacterPartType.Body:				this.body = sprite;					break;
		case CharacterPartType.Tail:				this.tail = sprite;					break;
		case CharacterPartType.FaceFront:			this.faceFront = sprite;			break;
		case CharacterPartType.FaceFrontSad:		this.faceFrontSad = sprite;			break;
		case CharacterPartType.EyeFrontOpened:		this.eyeFrontOpened = sprite;		break;
		case CharacterPartType.EyeFrontClosed:		this.eyeFrontClosed = sprite;		break;
		case CharacterPartType.EyeBackOpened:		this.eyeBackOpened = sprite;		break;
		case CharacterPartType.EyeBackClosed:		this.eyeBackClosed = sprite;		break;

		default:
			SE9Logger.LogWarning("unnown part type: " + type);
			// Unknown types are neither stored nor rendered.
			return;
		}

		// Before Start the sprite is only stored; it is drawn later when UpdatePartsRender runs
		// after the first animation load.
		if (this.IsStarted) {
			UpdatePartRender(CharacterPartHelper.Type2TypeOnSsSprite(type));
		}
	}
	
	/// <summary>
	/// パーツのセットを解除する。
	/// </summary>
	/// <param name='type'>解除するパーツの種別。</param>
	public void TakeOffPart(CharacterPartType type) {
		// Clears the slot by storing null, which rerenders it once started.
		SetPart(type, null);
	}

	/// <summary>Bodyのパーツを設定する。既存のBodyパーツは上書きされる。</summary>
	public void Attach(Body body) {
		// Passes true to the Body's AttachPartsTo, as SetModel does for models.
		body.AttachPartsTo(this, true);
	}

	/// <summary>Clothのパーツを設定する。既存のClothパーツは上書きされる。</summary>
	public void Attach(Cloth cloth) {
		// Passes true to the Cloth's AttachPartsTo, as SetModel does for models.
		cloth.AttachPartsTo(this, true);
	}

	private static CharacterPartType[] _allCharacterPartTypes;
	/// <summary>
	/// すべてのパーツを解除する。
	/// </summary>
	public void ResetParts() {
		if (_allCharacterPartTypes == null) {
			// Enum values cached once and shared by all instances.
			_allCharacterPartTypes = (CharacterPartType[])Enum.GetValues(typeof(CharacterPartType));
		}

		for (int i = 0; i < _allCharacterPartTypes.Length; ++i) {
			CharacterPartType type = _allCharacterPartTypes[i];

			//スプライトが存在しない
			if (type == CharacterPartType.Undefined) {
				// Undefined has no field, and SetPart would only log a warning for it.
				continue;
			}

			TakeOffPart(type);
		}
		
		// The balloon is destroyed immediately rather than flown out.
		ReleaseBalloon(true);
	}
	
	private void OnShoppingDone(GameObject go, PlayerShopBuilding shop, int puchasedAmount, bool shoppingSucceeded) {
		// Only successful purchases from a shop that has accessories attach one, picked at random.
		if (shoppingSucceeded) {
			IEnumerable<ShopAccessory> accessories = shop.Accessories;
			if (accessories.Any()) {
				AttachShopAccessory(accessories.PickRandom());
			}
		}
	}

	private void AttachShopAccessory(ShopAccessory shopAccessory) {
		if (shopAccessory == null) {
			// A null accessory is logged and nothing is attached.
			Debug.LogError("shopAccessory is null.");
			return;
		}

		switch (shopAccessory.AccessoryType) {
		case shop_accessories_accessory_type.Mask:		SetPart(CharacterPartType.Mask, shopAccessory.Sprite); break;
		case shop_accessories_accessory_type.Item:		SetPart(CharacterPartType.Item, shopAccessory.Sprite); break;
		// Balloon accessories go through AddBalloon, which does nothing if a balloon already
		// exists.
		case shop_accessories_accessory_type.Balloon:	AddBalloon(shopAccessory.Sprite, shopAccessory.BalloonThread); break;
		default: Debug.LogWarning("unknown accessory type: " + shopAccessory.AccessoryType); break;
		}
	}

	public void ReleaseShopAccessories() {
		TakeOffPart(CharacterPartType.Mask);
		TakeOffPart(CharacterPartType.Item);
		// Mask and item are cleared at once, while the balloon leaves through FlyOut.
		ReleaseBalloon();
	}

	/// <summary>
	/// One-shot handle that ends a temporary motion; Revoke disables it without touching the
	/// motion.
	/// </summary>
	private class TemporaryMotionFinisher {
		CharacterSprite sprite;
		bool revoked;

		public TemporaryMotionFinisher(CharacterSprite sprite) {
			this.sprite = sprite;
		}

		public void RequestFinish() {
			// revoked is also set after a finish, so a second RequestFinish does nothing.
			if (! revoked && sprite != null) {
				sprite.tmpMotion = CharacterMotion.None;
				// The reload is skipped before the first enable or while inactive; OnEnable and
				// UpdateRenderingActive load the motion later.
				if (sprite.onceRendererEnabled && sprite.isActiveAndEnabled) {
					sprite.UpdateSsSpriteMotion();
				}

				sprite.OnMotionChanged();
				revoked = true;
			}
		}

		public void Revoke() {
			// Leaves tmpMotion in place, because the overwriting motion has already replaced it.
			revoked = true;
		}
	}
}
