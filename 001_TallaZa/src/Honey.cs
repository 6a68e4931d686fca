/*
 * Runs one pooled honey drop from the bee to its landing and removal. Init makes it fall under
 * gravity, and OnTriggerEnter acts only while the state is falling. A downward hit on a shown
 * character's head pays coins and puts a part on that character. A floor landing plays an
 * animation, then makes the honey tappable. Both landings start a Melt timer that ends in
 * DeActivate, which returns the rigidbody to HoneyBee's pool. A tap on floor honey goes through
 * OnTap and GetHoneyProcess, which stop the melt and add one item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Honey : MonoBehaviour {

	public enum State {
		inactive,
		falling,
		onCharacterHead,
		onFloor
	}

	public const string OBJECT_NAME = "Honey";
	private const string SPRITE_OBJECT_NAME = "mitsu_sprite";
	private const string SSA_OFF_OBJECT_NAME = "mitsu_ssa_off";
	private const string SSA_ON_OBJECT_NAME = "mitsu_ssa";



	private const string FLOAT_ITEM_OBJECT_NAME = "FloatItem";

	private const float MITSU_SSA_COLLIDER_Z_SIZE = 100f;

	private const string FLOOR_TAG = "Floor";
	private const int COIN_GET_AMOUNT = 10;
	private const string CHARACTER_COLLIDER_TAG = "character";
	private const string HONEY_ON_HEAD_OBJECT_NAME = "honeyOnHead";


	public BoxCollider honeyTapCollider;
	private FloatItemMotion honeyGetFloatMotion;
	private GameObject mitsuSprite;
	private SsSprite mitsuSsa;
	[SerializeField]
	private SsSprite mitsuTapAnimation;
	private BoxCollider mitsuSsaCollider;
	private HoneyBee honeyBee;
	private CharacterSprite targetCharacterSprite;

	private const float DROPPED_HONEY_Y = -315f;
	private const float DROPPED_HONEY_Z = -56f;
	private const float HONEY_ON_HEAD_MELT_TIME = 15f;
	private const float HONEY_ON_FLOOR_MELT_TIME = 20f;

	private const string MELT_COROUTINE = "Melt";
	private const float HONEY_HIT_LENGTH = 0.3f;

	public Honey.State state;
	public LSSpriteImage honeyOnHeadSprite;

	public Vector3 PositionOnFloor {
		get{
			return mitsuSsa.transform.position;
		}
	}

	/// <summary>
	/// Looks up child objects by their fixed names, so each named child must exist in the prefab.
	/// </summary>
	void Awake(){
		mitsuSprite = transform.Find(SPRITE_OBJECT_NAME).gameObject;
		mitsuSsa = transform.Find(SSA_OFF_OBJECT_NAME).GetComponent(typeof(SsSprite)) as SsSprite;
		mitsuSsaCollider = mitsuSsa.GetComponent(typeof(BoxCollider)) as BoxCollider;
		honeyGetFloatMotion = transform.Find (FLOAT_ITEM_OBJECT_NAME).GetComponent (typeof(FloatItemMotion)) as FloatItemMotion;
	}
	/// <summary>
	/// HoneyBee.OnClick calls this after taking the object from the pool and activating it. It
	/// resets a reused honey to falling, with gravity and its collider on. The floor animation is
	/// hidden at frame 0, and the float item is moved back to the local origin.
	/// </summary>
	public void Init()
	{
		state = State.falling;
		mitsuSprite.SetActive(true);
		mitsuSsa.gameObject.SetActive(false);
		mitsuSsa._animeFrame = 0;
		rigidbody.useGravity = true;
		collider.enabled = true;

		honeyGetFloatMotion.transform.localPosition = Vector3.zero;
		// The floor animation renames this object to the "on" name once it becomes tappable, so a
		// reused honey gets the "off" name back here.
		mitsuSsa.gameObject.name = SSA_OFF_OBJECT_NAME;
	}

	/// <summary>
	/// 滴下したみつは一定時間で自動消滅する。
	/// 通常 :地面に落ちてから20秒(地面に落ちた時にタイマースタート）
	/// キャラの上に落ちた：15秒(キャラの上にいる間は時間が進む
	/// </summary>
	/// <param name="targetCollider">Target collider.</param>
	void OnTriggerEnter(Collider targetCollider){
		// Once the honey has landed, any further trigger contact is ignored.
		if (state != State.falling) {
			return;
		}

		if (targetCollider.CompareTag (CHARACTER_COLLIDER_TAG)) {
			// HoneyPDを持った場合、キャラクターのSphereColliderがヒットするようになった。
			// そのプレハブを取得した時に一度目OnTriggerEnterが発火しタグ判定が正しく動かない問題に対応するためここで取得し直す
			GameObject go;
			// A hit can come from a helper collider whose CharacterCollider names the real
			// character object in sendMessageTo; without one, the collider's own object is the
			// character.
			CharacterCollider cCollider = targetCollider.GetComponent<CharacterCollider> ();
			if (cCollider == null) {
				go = targetCollider.gameObject;
			} else {
				go = cCollider.sendMessageTo;
			}

			CharacterSprite cSprite = go.GetComponent<CharacterSprite>();
			if (!cSprite.Shown) {
				// 表示されていないキャラには蜜を落とさない
				return;
			}

			var position = transform.position;
			// The honey must be within 0.3 units in x of the collider's centre. For example, honey
			// at x 1.0 and a collider at 1.25 (gap 0.25) passes, while a collider at 1.4 (gap 0.4)
			// returns and the state stays falling.
			if (Mathf.Abs(position.x - targetCollider.transform.position.x) > HONEY_HIT_LENGTH) {
				return;
			}
				
			// Only a honey moving downward counts; otherwise the state stays falling and a later
			// contact can still count.
			if (rigidbody.velocity.y < 0) {
				// キャラの頭に当たってる場合
				state = State.onCharacterHead;
				// かちみつをキャラクターの頭にぶつけた数を更新した時に再生されるアニメーション数カウントアップ
				LSGameManager.GameContext.Street.PlayerActivities.HoneyHead (1);

				// BeeMoveTo passes this static speed to each new movement leg, so the bee flies
				// faster until ComeIntoScene sets it back to 200.
				HoneyBee.Speed = 400;
				rigidbody.useGravity = false;
				rigidbody.velocity = Vector3.zero;
				mitsuSprite.SetActive (false);
				// キャラの " かちみつ" 状態をセットし、
				// 取得のために表示する
				targetCharacterSprite = go.GetComponent<CharacterSprite>();
				// The character is remembered so that DeActivate can later take this Drop part off
				// again.
				targetCharacterSprite.SetPart(CharacterPartType.Drop, honeyOnHeadSprite);

				// 獲得金額
				int getAmount = HoneyBee.CoinGetCount * COIN_GET_AMOUNT;
				// 獲得金額をインクリメント
				HoneyBee.CoinGetCount += 1;

				// 金額表示座標
				Transform targetTransform = targetCollider.transform;
				// The payout just above is CoinGetCount × 10, read before the increment, and
				// ComeIntoScene resets the count to 1. So successive head hits during one bee pass
				// pay 10, 20, 30 coins. The text floats 0.5 units above the character collider.
				Vector3 filePosition = new Vector3(targetTransform.position.x, targetTransform.position.y + 0.5f, targetTransform.position.z);
				// コインを獲得して表示
				StartCoroutine(LSFloatingCoin.Instance.StartFloating(filePosition, getAmount.ToString()));
				// コインをゲット
				LSGameManager.GameContext.Player.AddCoin(getAmount, "HONEY_DROP_ON_CHARACTER");

				// かちみつが溶ける (描画が消えるだけ)
				StartCoroutine(Melt(HONEY_ON_HEAD_MELT_TIME));
			}
		} else if (targetCollider.CompareTag (FLOOR_TAG)) {
			state = State.onFloor;
			SoundManager.Instance.PlaySe (SoundManager.SeType.se20);

			rigidbody.useGravity = false;
			rigidbody.velocity = Vector3.zero;
			// Keeps the landing x but snaps y and z to the fixed floor spot in local space.
			this.transform.localPosition = new Vector3(transform.localPosition.x, DROPPED_HONEY_Y, DROPPED_HONEY_Z);
			
			// かちみつアニメ
			mitsuSprite.SetActive (false);
			mitsuSsa.gameObject.SetActive (true);

			mitsuSsaCollider.size = new Vector3(mitsuSsaCollider.size.x, mitsuSsaCollider.size.y, MITSU_SSA_COLLIDER_Z_SIZE);

			mitsuSsa.Play();
			// The 20-second melt and the tap collider start only when the landing animation ends,
			// so floor honey can't be tapped mid-animation. The melt starts by name so that
			// GetHoneyProcess can stop it by name.
			mitsuSsa.AnimationFinished = sprite => {
				// タップ可能な状態に
				mitsuSsa.gameObject.name = SSA_ON_OBJECT_NAME;

				StartCoroutine(MELT_COROUTINE, HONEY_ON_FLOOR_MELT_TIME);

				honeyTapCollider.enabled = true;
			};
		}
	}

	/// <summary>
	/// かちみつをタップした時に実行
	/// </summary>
	public void OnTap(){
		// Only floor honey reacts to a tap; honey that is falling or on a head ignores it.
		if (state == State.onFloor) {
			collider.enabled = false;
			// 地面上のアニメーション非表示
			mitsuSsa.gameObject.SetActive(false);
			// タップしたアニメの表示
			mitsuTapAnimation.transform.parent.gameObject.SetActive(true);
			mitsuTapAnimation.Play();
			// The honey is collected only after the tap animation has finished.
			mitsuTapAnimation.AnimationFinished = sprite => StartCoroutine(GetHoneyProcess());
		}
	}

	/// <summary>
	/// かちみつを取得する
	/// </summary>
	/// <returns>The component.</returns>
	IEnumerator GetHoneyProcess(){
		mitsuTapAnimation.ResetAnimationStatus ();
		// StopCoroutine by name stops only coroutines started by name, as the floor melt is. This
		// keeps the timer from deactivating the honey while the float motion runs.
		StopCoroutine(MELT_COROUTINE);
		// map-1221対応
		yield return StartCoroutine(honeyGetFloatMotion.StartFloatMotionAndWait(honeyGetFloatMotion.gameObject));

		// Each tap adds one unit of item 1.
		int honeyId = 1;
		LSGameManager.GameContext.Street.PlayerItems.IncrementItem(honeyId, 1);
		DeActivate();
	}

	#region Melt
	/// <summary>
	/// かちみつが溶ける
	/// </summary>
	/// <returns>The melt.</returns>
	IEnumerator Melt(float meltTime){
		// On a head the wait counts 15 seconds from the hit; on the floor it counts 20 seconds
		// from the end of the landing animation.
		yield return new WaitForSeconds(meltTime);
		DeActivate();
	}

	#endregion
	/// <summary>
	/// かちみつを非アクティブに
	/// </summary>
	public void DeActivate(){
		// Hides the honey and saves its rigidbody back into HoneyBee's pool so a later drop can
		// reuse it. It then takes the Drop part off the last character this honey landed on.
		state = State.inactive;
		gameObject.SetActive(false);
		HoneyBee.Instance.honeyRigidbodyPool.Save (rigidbody);
		if (targetCharacterSprite != null) {
			targetCharacterSprite.TakeOffPart(CharacterPartType.Drop);
		}
	}
}
