/*
 * Controls one launched sweet. It applies its own downward force each physics step and accepts
 * taps only after a short delay. A tap plays the catch tween, which then raises Catched. Touching
 * the ground trigger raises FalledOnGround on the next Update. Either ending, and the round's
 * OnGameFinished message, returns the object to its pool or destroys it. Reset clears its physics
 * state and both callbacks, so a reused sweet starts with no subscribers.
 */
using System;
using TallaZa.SweetsCatchGame;
using UnityEngine;

/// <summary>
/// ミニゲーム「お菓子を取ろう」で出現するお菓子を制御するコンポーネントです。
/// </summary>
public class SweetsCatchGameSweet : MonoBehaviour
{
	/// <summary>
	/// お菓子に外部から働く重力の大きさです。
	/// </summary>
	public float gravity = 9.8f;
	/// <summary>
	/// 打ち出された時の経過時間から <see cref="SweetsCatchGameSweet.OnClick()"/>
	/// を受け付けるまでの最小時間です。
	/// </summary>
	public float secondsNotTappableOnShooted = 0.3f;
	
	public UITweener tweenOnShooted;
	public UITweener tweenOnCatched;

	public UISprite uiSprite;
	
	/// <summary>
	/// キャッチした時に呼び出されます。
	/// </summary>
	public Action<SweetsCatchGameSweet> Catched;
	/// <summary>
	/// 地面に落ちた時に呼び出されます。
	/// </summary>
	public Action<SweetsCatchGameSweet> FalledOnGround;

	Item item;
	/// <summary>
	/// お菓子の種類です。
	/// </summary>
	public TallaZa.SweetsCatchGame.SweetType Type { get; set; }

	public void SetSpriteImage (ISpriteImage spriteImage, float scale)
	{
		uiSprite.SetSpriteImage (spriteImage, true);
		// Multiplies the current scale rather than setting it.
		uiSprite.cachedTransform.localScale *= scale;
	}

	/// <summary>
	/// 地面に衝突したかどうか
	/// </summary>
	bool falledOnGround;
	float shootedAt;
	Collider cachedCollider;
	Rigidbody cachedRigidbody;

	#region Unity messages
	void Awake ()
	{
		cachedCollider = collider;
		cachedRigidbody = rigidbody;

		tweenOnCatched.enabled = false;
		tweenOnCatched.onFinished += OnCatchAnimationFinished;
	}
	
	void Update ()
	{
		// The trigger only sets a flag; the callback runs here in Update.
		if (falledOnGround)
		{
			falledOnGround = false;
			OnFalledOnGround ();
		}
		
		// Example: shot at 10.0 seconds, the sweet becomes tappable after 10.3.
		var thisIsTappable = Time.time - shootedAt > secondsNotTappableOnShooted;
		// A caught sweet is kinematic, so its collider stays off.
		cachedCollider.enabled = thisIsTappable && !cachedRigidbody.isKinematic;
	}

	void FixedUpdate ()
	{
		// 重力を適用
		cachedRigidbody.AddForce(Vector3.down * gravity);
	}
	
	void OnClick ()
	{
		// Stops physics and further taps while the catch tween plays.
		cachedRigidbody.isKinematic = true;
		cachedCollider.enabled = false;
		tweenOnShooted.enabled = false;
		tweenOnCatched.Reset ();
		tweenOnCatched.Play (true);
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (other != null && other.CompareTag ("SweetsCatchGround")) {
			falledOnGround = true;
		}
	}
	
	public void Reset ()
	{
		cachedCollider.enabled = true;
		cachedRigidbody.isKinematic = false;
		cachedRigidbody.velocity = Vector3.zero;
		
		Catched = null;
		FalledOnGround = null;
	}
	
	void OnShooted ()
	{
		tweenOnCatched.enabled = false;
		tweenOnShooted.Reset ();
		tweenOnShooted.Play (true);
		shootedAt = Time.time;
	}

	void OnCatchAnimationFinished (UITweener sender)
	{
		if (Catched != null)
			Catched (this);

		SaveOrDestroy ();
	}

	void OnFalledOnGround ()
	{
		if (FalledOnGround != null)
			FalledOnGround (this);
		
		SaveOrDestroy ();
	}

	void OnGameFinished ()
	{
		SaveOrDestroy ();
	}
	
	public void SaveOrDestroy ()
	{
		if (gameObject == null)
		{
			// AFK が原因？で見つからない時があった
			return;
		}

		var generatee = GetComponent<SE9PrefabObjectPoolGeneratee> ();
		if (generatee != null)
		{
			// IsSaved check means a sweet that both lands and gets the finish message is saved
			// only once.
			if (! generatee.IsSaved) {
				Reset ();
				generatee.Save ();
			}
		}
		else
		{
			Destroy (gameObject);
		}
	}
	
	void OnDestroy ()
	{
		Reset ();
	}
	#endregion
}
