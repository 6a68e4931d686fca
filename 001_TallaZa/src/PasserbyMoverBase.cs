/*
 * Abstract base for passersby entering and leaving the scene. Subclasses implement the six
 * movement steps, from coming in through the get-off positions to leaving with or without an
 * event. MoveTo turns a target and a speed into a position tween, optionally with a completion
 * callback. The end-position helpers give lane points well beyond the outermost sections on each
 * side.
 */
using UnityEngine;
using System;

/// <summary>
/// 通行人入場・退場のスクリプトインターフェイス
/// </summary>
public abstract class PasserbyMoverBase : MonoBehaviour 
{
	/// <summary>
	/// 通行人が入ってくるためのPosition動作用Component
	/// </summary>
	public UITweener TweenComingIntoScene {
		get;
		set;
	} 

	public abstract void ComeIntoScene ();
	
	public abstract void GoNearToGetOffPosition ();
	
	public abstract void GoGetOffPosition ();
		
	public abstract void GoBeyondGetOffPosition ();
	
	public abstract void LeaveSceneWithoutEvent ();
		
	public abstract void LeaveSceneAfterEvent ();
	
	/// <summary>
	/// 目的地の座標まで移動する。
	/// </summary>
	/// <param name="targetPosition">目的地の座標</param>
	/// <param name="speed">移動スピード</param>
	/// <param name="completed">アニメーション停止までのイベント処理</param>
	/// <returns>目的地まで移動するアニメーション</returns>
	protected UITweener MoveTo (Vector3 targetPosition, float speed, Action completed = null)
	{
		// Duration is distance divided by speed, so the pace is constant. For example, 300 units
		// at speed 100 tweens over 3 seconds, and a zero distance gives a zero duration.
		float distance = (targetPosition - this.transform.localPosition).magnitude;
		float duration = distance / speed;
		
		TweenPosition tween = TweenPosition.Begin(this.gameObject, duration, targetPosition);
		// Forces the tween to start from the current position rather than any earlier from value
		// on the component.
		tween.from = this.transform.localPosition;
		
		if (completed != null) {
			// The tweener argument is discarded, and the caller's callback runs when the tween
			// finishes.
			tween.onFinished += (UITweener _) => completed();
		}

		return tween;
	}
	
	/// <summary>
	/// 与えられたlocalYにいて、且つ指定したビューポートのxに最も近い位置を取得する。
	/// </summary>
	/// <param name="targetViewPortX">ビューポートのX座標</param>
	/// <param name="localY">Y座標</param>
	/// <param name="localZ">Z座標</param>
	/// <returns>目的地座標</returns>
	private Vector3 GetSameLaneLocalPositionWithViewportX (float targetViewPortX, float localY, float localZ)
	{
		Vector3 targetWorldPosition = this.transform.parent.TransformPoint(new Vector3(0, localY, localZ));
		Vector3 viewportPosition = LSGameManager.Instance.main3dCamera.camera.WorldToViewportPoint(targetWorldPosition);
		Vector3 targetWorldPointOnCameraRange = LSGameManager.Instance.main3dCamera.camera.ViewportToWorldPoint(
			new Vector3(targetViewPortX, viewportPosition.y, viewportPosition.z));
		Vector3 targetLocalPointOnCameraRange = this.transform.parent.InverseTransformPoint(targetWorldPointOnCameraRange);
		return targetLocalPointOnCameraRange;
	}
	
	/// <summary>
	/// 与えられたlocalYにいて、通行人の右端となる位置を取得する。
	/// </summary>
	/// <param name="localY">Y座標</param>
	/// <param name="localZ">Z座標</param>
	/// <returns>目的地座標</returns>
	protected Vector3 GetPasserbyRightEndPosition (float localY, float localZ)
	{
		// はみ出しを十分に表示できる座標にするため、多めにプラスしておく。
		int maxSectionNumber = LSGameManager.sectionManager.MaxSectionNumber + 10;
		// Ten sections past the last one, so the passerby is fully off screen. If the maximum is
		// section 20, the target is the x position of section 30.
		float xPosition = LSMoveObjectUtil.ConvertSectionNumberToXPosition (maxSectionNumber);
		return new Vector3 (xPosition, localY, localZ);
	}
		
	/// <summary>
	/// 与えられたlocalYにいて、通行人の左端となる位置を取得する。
	/// </summary>
	/// <param name="localY">Y座標</param>
	/// <param name="localZ">Z座標</param>
	/// <returns>目的地座標</returns>
	protected Vector3 GetPasserbyLeftEndPosition (float localY, float localZ)
	{
		// 左側も十分表示できる位置にするためマイナス
		int minSectionNumber = LSGameManager.sectionManager.MinimumSectionNumber - 10;
		// Mirrors the right end: ten sections before the first one. A minimum of 0 gives section
		// -10.
		float xPosition = LSMoveObjectUtil.ConvertSectionNumberToXPosition (minSectionNumber);
		return new Vector3 (xPosition, localY, localZ);
	}
}
