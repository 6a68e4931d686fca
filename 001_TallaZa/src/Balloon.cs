/*
 * Manages a balloon held by a character. While it has a holder, the balloon follows the holder
 * every frame and bobs up and down. Once the holder reference becomes null, it rises and sways for
 * a fixed number of frames and then destroys itself. The first tap pays out a random coin amount,
 * which is larger if the balloon is already flying away. The tap then destroys the balloon and
 * hands the floating-coin effect to the game manager. `clicked` ensures a single payout, and
 * `flyingOut` switches off the holding logic and the flip and visibility setters.
 */
using System.Collections;
using UnityEngine;
using TallaZa;

/// <summary>
/// 空に飛んでいくバルーン制御クラス
/// </summary>
public class Balloon : MonoBehaviour {
	/// <summary>
	/// 子供が持っている状態でタップしたときのコインの最小量
	/// </summary>
	private const int MIN_COIN_WHEN_PALMED = 40;

	/// <summary>
	/// 子供が持っている状態でタップしたときのコインの最大量
	/// </summary>
	private const int MAX_COIN_WHEN_PALMED = 60;

	/// <summary>
	/// 空に飛んで行っちゃった後でタップしたときのコインの最小量
	/// </summary>
	private const int MIN_COIN_WHEN_FLOWN = 100;

	/// <summary>
	/// 空に飛んで行っちゃった後でタップしたときのコインの最大量
	/// </summary>
	private const int MAX_COIN_WHEN_FLOWN = 120;

	/// <summary>
	/// 振動のAmplitude（nguiに用意されている値はサイズが不定なのでScriptで計算する）
	/// </summary>
	private readonly float BALLOON_FLOAT_AMPLITUDE = 30;

	/// <summary>
	/// 振動のFrequent（nguiに用意されている値はサイズが不定なのでScriptで計算する）
	/// </summary>
	private readonly float BALLOON_FLOAT_FREQUENT = 10;

	/// <summary>
	/// 飛んでいく速度
	/// </summary>
	private readonly float BALLOON_FLY_OUT_SPEED = 0.01f;

	/// <summary>
	/// 飛んでいく時間
	/// </summary>
	private readonly float BALLOON_FLY_OUT_DURATION = 1500;

	/// <summary>
	/// 飛んでいく時の上昇振動
	/// </summary>
	private readonly float BALLOON_FLY_OUT_AMPLITUDE = 0.10f;

	/// <summary>
	/// 持つ人
	/// </summary>
	public GameObject palm;

	/// <summary>
	/// バルーンを持つキャラクター
	/// </summary>
	public CharacterSprite sprite;

	/// <summary>
	/// バルーンの糸
	/// </summary>
	public UISprite thread;

	/// <summary>
	/// バルーン
	/// </summary>
	public UISprite balloon;

	/// <summary>
	/// パームの位置から見た相対的な初期位置
	/// </summary>
	private Vector3 balloonBasePos;

	/// <summary>
	/// クリック後かどうか
	/// </summary>
	private bool clicked = false;

	/// <summary>
	/// 飛んでいっている途中かどうか
	/// </summary>
	private bool flyingOut = false;

	/// <summary>
	/// バルーンの表示する絵柄
	/// </summary>
	string[] balloonSprites = new string[] { "balloon01", "balloon02", "balloon03", "balloon04", "balloon05" };

	/// <summary>
	/// 画像を反転するかどうか
	/// </summary>
	public bool hFlip {
		// Once the fly-out has started, flip requests are ignored so the rising balloon keeps its
		// orientation. Mirroring uses a negative x scale, which also mirrors every child,
		// including the thread.
		set {
			if (this.flyingOut) {
				return;
			}
			
			if (value) {
				this.gameObject.transform.localScale = new Vector3(-1, 1, 1);
			} else {
				this.gameObject.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// 画像を表示するかどうか
	/// </summary>
	public bool isVisible {
		set {
			if (this.flyingOut) {
				return;
			}

			// Hiding works by setting alpha to 0, not by deactivating the object, so Update and
			// the holder tracking keep running. A missing balloon or thread sprite is skipped.
			if (this.balloon != null) {
				this.balloon.alpha = value ? 1 : 0;
			}
			
			if (this.thread != null) {
				this.thread.alpha = value ? 1 : 0;
			}
		}
	}

	/// <summary>
	/// バルーンの画像を差し替える(指定がなければランダムで差し替える)
	/// </summary>
	/// <param name="balloonSpriteImage">バルーンの画像ラベル</param>
	/// <param name="balloonThreadSpriteImage">バルーンの糸の画像ラベル</param>
	public void SetSpriteImage(ISpriteImage balloonSpriteImage, ISpriteImage balloonThreadSpriteImage) {
		
		if (balloonSpriteImage == null) {
			// The integer overload of Random.Range excludes its upper bound, so passing Length
			// makes all five names possible.
			string sprite = this.balloonSprites[Random.Range(0, this.balloonSprites.Length)];
			this.balloon.spriteName = sprite;
		} else {
			this.balloon.SetSpriteImage(balloonSpriteImage, true);
		}

		// 糸は設定がなければ変更しない
		if (balloonThreadSpriteImage != null) {
			this.thread.SetSpriteImage(balloonThreadSpriteImage, true);
		}
	}

	// Use this for initialization
	private void Start () {
		// Captured once, so the bobbing in Update is an offset from the balloon's authored local
		// position.
		this.balloonBasePos = this.balloon.transform.localPosition;

		UIEventListener.Get(this.balloon.gameObject).onClick += this.OnClick;
	}

	/// <summary>
	/// クリックしたときの処理
	/// </summary>
	/// <param name="obj">クリック対象</param>
	private void OnClick(GameObject obj) {
		// Destroy only takes effect at the end of the frame, so this flag stops a second click in
		// the same frame from paying out again.
		if (this.clicked) {
			return;
		}

		this.clicked = true;
		this.GetCoin();

		SoundManager.Instance.PlaySe(SoundManager.SeType.se21);
	}

	/// <summary>
	/// コインを獲得する
	/// </summary>
	private void GetCoin() {
		int coins;
		if (this.flyingOut) {
			// The integer Random.Range excludes its maximum, hence the +1. A flown balloon pays
			// 100 to 120 inclusive, and a held one pays 40 to 60.
			coins = Random.Range(MIN_COIN_WHEN_FLOWN, MAX_COIN_WHEN_FLOWN + 1);
		} else {
			coins = Random.Range(MIN_COIN_WHEN_PALMED, MAX_COIN_WHEN_PALMED + 1);
		}
		LSGameManager.GameContext.Player.AddCoin(coins, "BREAK_BALLOON");
		
		// Stops the fly-out coroutine so it cannot touch the balloon after payout.
		this.StopAllCoroutines();
		Destroy(this.gameObject);
		
		LSFloatingCoin coinFloater = LSFloatingCoin.Instance;
		// The coroutine runs on the game manager because this object is being destroyed and its
		// own coroutines would stop. The balloon's position is still readable because destruction
		// is deferred.
		LSGameManager.Instance.StartCoroutine(coinFloater.StartFloating(this.balloon.transform.position, coins.ToString()));
	}

	/// <summary>
	/// 飛んでいく演出を開始する
	/// <returns>戻り値は、StartCoroutineを読んで得たCoroutineオブジェクト。</returns>
	/// </summary>
	public Coroutine FlyOut() {
		return StartCoroutine(this._FlyOut());
	}

	/// <summary>
	/// 飛んでいく演出
	/// </summary>
	private IEnumerator _FlyOut() {
		this.flyingOut = true;
		// Clearing the holder keeps Update out of the held branch for the rest of the flight.
		this.palm = null;

		this.thread.alpha = 0;

		Vector3 oldPos = this.balloon.transform.position;
		// Each iteration is one frame, and i runs from 0 to 1500, so there are 1501 frames. y
		// climbs 0.01 per frame, ending 15 units above the start. x sways ±0.10 around its start.
		for (int i = 0; i <= this.BALLOON_FLY_OUT_DURATION; ++i) {
			this.balloon.transform.position = new Vector3(
				oldPos.x + this.BALLOON_FLY_OUT_AMPLITUDE * Mathf.Sin(Time.frameCount / this.BALLOON_FLOAT_FREQUENT),
				oldPos.y + this.BALLOON_FLY_OUT_SPEED * i, oldPos.z);
			// Any value that is not a yield instruction resumes the coroutine on the next frame.
			yield return 1;
		}

		Destroy (gameObject);
	}

	/// <summary>
	/// 更新。
	/// </summary>
	private void Update() {
		
		// The z shift of -0.0001 offsets the balloon slightly from its holder. The bob has
		// amplitude 30 local units and a period of about 63 frames (2π × 10).
		if (this.palm != null && ! this.flyingOut) {
			// 子供の位置にバルーンを持たせる
			this.transform.position = this.palm.transform.position + Vector3.back * 0.0001f;
			
			if (this.balloon != null) {
				// バルーンを少し振動させる
				this.balloon.transform.localPosition = this.balloonBasePos + Vector3.up * this.BALLOON_FLOAT_AMPLITUDE * Mathf.Sin(Time.frameCount / this.BALLOON_FLOAT_FREQUENT);
			}
		}

		// 子供から外れたら飛んでいく
		if (this.palm == null && ! this.flyingOut) {
			// StartCoroutine runs _FlyOut up to its first yield immediately, so flyingOut is
			// already true here and the fly-out cannot be started twice. A balloon that never gets
			// a holder flies out on its first Update.
			FlyOut();
		}
	}


	/// <summary>
	/// オブジェクトを無効化した時の処理。
	/// </summary>
	private void OnDisable() {
		// Deactivation stops the fly-out coroutine, so without this the balloon would be left
		// frozen mid-flight.
		if(this.flyingOut && (gameObject != null)) {
			// 飛んでいくときは放置すると残り続ける。
			Destroy(gameObject);
		}
	}
}
