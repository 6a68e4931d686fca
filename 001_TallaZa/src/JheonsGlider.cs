using System.Collections;
using UnityEngine;

/// <summary>
/// ジョーンのグライダー。
/// </summary>
public class JheonsGlider : MonoBehaviour
{
	/// <summary>
	/// 移動速度。
	/// </summary>
	public float speed = 10;

	/// <summary>
	/// Z位置。
	/// </summary>
	public float zPos;

	/// <summary>
	/// 出現地点のビューポート座標。
	/// </summary>
	public Vector2 appearancePointOnViewport = new Vector2(-0.3f, -0.2f);

	/// <summary>
	/// ターゲットからのオフセット。
	/// </summary>
	public Vector2 targetOffset;

	/// <summary>
	/// 消滅時のオフセット
	/// </summary>
	public Vector2 vanishmentOffset = new Vector2(1, 0);

	/// <summary>
	/// パイロットのスプライト。
	/// </summary>
	public CharacterSprite pilotSprite;

	/// <summary>
	/// キャッシュしたTransform。
	/// </summary>
	private Transform cachedTrans;

	/// <summary>
	/// プレイヤー。
	/// </summary>
	private Player player;

	/// <summary>
	/// ジョーンのグライダーが目的地から飛び去ったときのイベント。
	/// </summary>
	public event System.Action<JheonsGlider> OnFlownAwayElesewhere;

	/// <summary>
	/// 起動時処理を行う。
	/// </summary>
	private void Awake()
	{
		// Cached in Awake because MoveTo reads the transform on every frame of the flight.
		this.cachedTrans = this.transform;
		this.player = LSGameManager.GameContext.Player;
	}

	/// <summary>
	/// ターゲットにむかって飛んでいく動作を行う。
	/// </summary>
	/// <param name="target">ターゲットのトランスフォーム</param>
	/// <returns>コルーチン。</returns>
	public Coroutine FlyInTo(Transform target)
	{
		return StartCoroutine(_FlyInTo(target));
	}

	/// <summary>
	/// ターゲットにむかって飛んでいく動作。
	/// <param name="target">ターゲットのトランスフォーム</param>
	/// </summary>
	private IEnumerator _FlyInTo(Transform target)
	{
		// キャラクターの外見
		CharacterHelper.AttachRandomPartsTo(this.player.Context.GameContext, this.pilotSprite);
		
		// 初期位置
		Camera cam = NGUITools.FindCameraForLayer(this.gameObject.layer);
		// Viewport depth is measured from the camera, so zPos - camZPos gives the distance at
		// which the world plane z = zPos is sampled.
		float camZPos = cam.transform.position.z;
		Vector3 pos = cam.ViewportToWorldPoint(new Vector3(appearancePointOnViewport.x,
		                                                 appearancePointOnViewport.y,
		                                                 zPos - camZPos));
		// Forced to zPos exactly, to remove floating-point drift from the viewport conversion.
		pos.z = zPos;
		this.cachedTrans.position = pos;

		// ターゲットの方へ
		Vector3 targetPos = target.position;
		Vector3 destPos = new Vector3(targetPos.x + this.targetOffset.x, targetPos.y + this.targetOffset.y, this.zPos);
		yield return StartCoroutine(this.MoveTo(destPos));

		// ターゲットに到着を伝える
		target.SendMessage("OnGliderArrived", this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// 別の場所に飛んでいく動作を行う。
	/// </summary>
	/// <returns>コルーチン。</returns>
	public Coroutine FlyAwayElsewhere()
	{
		return StartCoroutine(this._FlyAwayElesewhere());
	}

	/// <summary>
	/// 別の場所に飛んでいく動作。
	/// </summary>
	/// <returns>コルーチン。</returns>
	private IEnumerator _FlyAwayElesewhere()
	{
		
		// 目的地へ
		Vector3 pos = this.cachedTrans.position;
		Vector3 destPos = new Vector3(pos.x + this.vanishmentOffset.x, pos.y + this.vanishmentOffset.y, this.zPos);
		yield return StartCoroutine(this.MoveTo(destPos));

		// 飛び去ったことを通知
		if (this.OnFlownAwayElesewhere != null) {
			this.OnFlownAwayElesewhere(this);
		}
	}

	/// <summary>
	/// 目的地に移動する。
	/// </summary>
	/// <param name="dest">目的地</param>
	/// <returns>コルーチン。</returns>
	private IEnumerator MoveTo(Vector3 dest)
	{
		// speed is a distance per frame, not per second, so the flight time depends on the frame
		// rate; MoveTowards never overshoots, so the loop ends.
		while (Vector3.Distance(dest, this.cachedTrans.position) > 1e-5f) {
			this.cachedTrans.position = Vector3.MoveTowards(this.cachedTrans.position, dest, this.speed);
			yield return null;
		}
	
	}

	/// <summary>
	/// プールからオブジェクトを取り出した時の処理
	/// </summary>
	private void OnGetFromPool()
	{
		// 念のためローカル位置を初期化
		SE9UnityTools.ResetTransform(this.cachedTrans);
	}

	/// <summary>
	/// オブジェクトをプールに戻す時の処理
	/// </summary>
	private void OnSaveToPool()
	{
		// 飛び去ったイベントハンドラを解除
		OnFlownAwayElesewhere = null;
	}
}
