/*
 * Spawns sweets from a pool and launches them into the game field at random intervals. The round
 * copies its item sprite, minimum interval and item probability into the public fields.
 * StartShooting then repeats three steps: shoot, replay the launcher sprite stretched to the
 * interval, and wait. After each wait it shrinks the mean interval toward intervalMin.
 * StopShooting only sets a flag, so the loop ends after the current wait and restores the sprite's
 * frame.
 */
using System;
using System.Collections;
using TallaZa.SweetsCatchGame;
using UnityEngine;

/// <summary>
/// ミニゲーム「お菓子を取ろう」で、お菓子を出現させて打ち出すコンポーネントです。
/// </summary>
public class SweetsCatchGameShooter : MonoBehaviour
{
	/// <summary>
	/// 出現するお菓子の Prefab です。
	/// </summary>
	public SweetsCatchGameSweet sweetPrefab;
	
	public SsSprite sprite;
	/// <summary>
	/// お菓子を発射する場所として扱う Transform です。
	/// </summary>
	public Transform startPoint;
	/// <summary>
	/// お菓子を動かす物理演算を行う時に、x軸方向に与えられる力の小さい値です。
	/// </summary>
	public float xForceMin = 100;
	/// <summary>
	/// お菓子を動かす物理演算を行う時に、x軸方向に与えられる力の大きい値です。
	/// </summary>
	public float xForceMax = 100;
	/// <summary>
	/// お菓子を動かす物理演算を行う時に、y軸方向に与えられる力の小さい値です。
	/// </summary>
	public float yForceMin = 100;
	/// <summary>
	/// お菓子を動かす物理演算を行う時に、y軸方向に与えられる力の大きい値です。
	/// </summary>
	public float yForceMax = 200;

	/// <summary>
	/// 発射したお菓子の親となる <see cref="Transform"/> です。
	/// </summary>
	private Transform field;
	/// <summary>
	/// Mean seconds between shots when shooting starts.
	/// </summary>
	public float intervalInitialMean = 1.5f;
	/// <summary>
	/// <see cref="intervalInitialMean"/> から引かれる値です。
	/// </summary>
	public float intervalDeltaMean = 0.05f;
	/// <summary>
	/// intervalMin also floors the shrinking mean; intervalMax only caps each sampled interval.
	/// </summary>
	public float intervalMin = 0.5f;
	public float intervalMax = 2.0f;
	public float intervalStdDev = 0.5f;
	/// <summary>
	/// 特別なお菓子の出現率です。
	/// </summary>
	[Range(0, 1)]
	public float itemAppearanceProbability = 0.16f;
	
	public float heartScale = 0.5f;

	public LSSpriteImage heartSpriteImage;
	
	private SE9PrefabObjectPool sweetsPool;
	private Camera shooterCam;
	private Camera gameCam;
	private bool stopRequested;
	
	/// <summary>
	/// 発射された時に呼び出します。
	/// </summary>
	public Action<SweetsCatchGameShooter, SweetsCatchGameSweet> Shooted;

	public Sprite ShotItemSprite { get; set; }

	public float ShootingIntervalMean { get; private set; }
	
	#region unity messages
	void Awake ()
	{
		sweetsPool = SE9PrefabObjectPool.GetPool (sweetPrefab);
		field = GameObject.FindWithTag ("SweetsCatchField").transform;
		shooterCam = NGUITools.FindCameraForLayer(gameObject.layer);
		gameCam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer(TallaZa.SweetsCatchGame.SweetsCatchGame.GAME_LAYER));
		sprite.Pause ();
	}
	#endregion
	
	/// <summary>
	/// ミニゲーム開始時に呼び出されます。
	/// </summary>
	public Coroutine StartShooting ()
	{
		return StartCoroutine (_StartShooting ());
	}
	
	IEnumerator _StartShooting ()
	{
		ShootingIntervalMean = intervalInitialMean;
		// Seconds one play of the launcher animation takes at normal speed.
		float animTime = (sprite.EndFrame - sprite.StartFrame) / sprite.Animation.FPS;
		float originalAnimFrame = sprite.AnimFrame;

		while (!stopRequested)
		{
			// 判定の都合上 Shot を先にする
			Shoot ();

			sprite.ResetAnimationStatus ();
			sprite.PlayCount = 1;
			sprite.Play ();
			
			// Example: mean 1.5 and standard deviation 0.5 with a sample of 1.2 deviations gives
			// 2.1, clamped to 2.0, and the sprite speed becomes animTime / 2.0 so one play fills
			// the interval.
			float interval = Mathf.Clamp(GetNormallyDistributedRandom(ShootingIntervalMean, intervalStdDev), intervalMin, intervalMax);
			sprite.Speed = animTime / interval;
			yield return new WaitForSeconds (interval);

			// Example: from 1.5 with a step of 0.05, the mean reaches the 0.5 floor after twenty
			// shots.
			ShootingIntervalMean = Mathf.Max (ShootingIntervalMean - intervalDeltaMean, intervalMin);
		}
		stopRequested = false;
		sprite.Pause ();
		sprite.AnimFrame = originalAnimFrame;
	}

	public void StopShooting ()
	{
		// 次のインターバルのタイミングで終了する
		stopRequested = true;
	}

	private void Shoot ()
	{
		var sweet = (SweetsCatchGameSweet)sweetsPool.Get ();
		sweet.transform.parent = field;
		SE9UnityTools.ResetTransform (sweet.transform);

		// Example: with probability 0.16, a roll of 0.10 gives an item and 0.50 gives a heart.
		var type = UnityEngine.Random.value <= itemAppearanceProbability ? SweetType.Item : SweetType.Heart;

		ISpriteImage si = type == SweetType.Item ? (ISpriteImage)ShotItemSprite : heartSpriteImage;
		float scale = type == SweetType.Item ? 1.0f : heartScale;
		sweet.Type = type;
		sweet.SetSpriteImage (si, scale);

		// The start point is mapped through viewport coordinates, from this object's camera to the
		// game layer camera, and z is set to 0 on the game plane.
		var point = shooterCam.WorldToViewportPoint (startPoint.position);
		var viewPoint = gameCam.ViewportToWorldPoint (point);
		viewPoint.z = 0;
		sweet.transform.position = viewPoint;
		
		// Random left or right direction with a magnitude between xForceMin and xForceMax.
		float fx = new[] { -1, 1 }.PickRandom () * UnityEngine.Random.Range(xForceMin, xForceMax);
		float fy = UnityEngine.Random.Range(yForceMin, yForceMax);
		sweet.rigidbody.AddForce (new Vector3 (fx, fy));
		
		// Lets the sweet start its launch tween and tap delay before listeners hear of the shot.
		sweet.SendMessage ("OnShooted");
		if (Shooted != null)
			Shooted (this, sweet);
	}

	void OnDestroy ()
	{
		Shooted = null;
	}

	/// <summary>
	/// Box-Muller transform: two uniform values give one standard normal sample.
	/// </summary>
	public static float GetNormallyDistributedRandom ()
	{
		return (float)(Mathf.Sqrt(-2.0f * Mathf.Log(UnityEngine.Random.value)) * Mathf.Sin(2.0f * Mathf.PI * UnityEngine.Random.value)); 
	}
	
	public static float GetNormallyDistributedRandom(float mean, float stdDev) 
	{
		return mean + stdDev * GetNormallyDistributedRandom();
	}
}
