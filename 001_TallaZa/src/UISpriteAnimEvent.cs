using UnityEngine;
using System;

/// <summary>
/// Generic UIの SpriteAnimation に連動して発火するクラス
/// </summary>
public class UISpriteAnimEvent : MonoBehaviour{
	/// <summary>
	/// Only bars of the matching type start the animation.
	/// </summary>
	public bool linkWithProgressBar;        //ProgressBarに連動して発火させたい場合は、TRUEを設定する
	public ProgressBarType eProgressBar;    //Link Progress Bar Type
	
	//Components
	private UISprite sprite;					//アタッチされたオブジェクトのスプライト
	private UISpriteAnimation spriteAnimation;	//アタッチされたオブジェクトのインデックスアニメーション
	
	// Use this for initialization
	void Start (){
		//スプライトアニメーションの取得
		spriteAnimation = GetComponent<UISpriteAnimation>();
		sprite = GetComponent<UISprite>();
		//エラー表示
		if(spriteAnimation == null || sprite == null){
			// The error is only logged; Stop below still runs and fails when the animation is
			// missing.
			SE9Logger.LogError("No UISpriteAnimation or UISprite component found on : " + gameObject.name);
		}
		//アニメーションに連動してメソッドが発火するよう登録
		RegisterEvent();
		//初期状態はアニメーションを止めておく
		spriteAnimation.Stop();
	}
		
	//Event Deligation
	private void RegisterEvent()
	{
		//アニメーション連動なら、アニメーションのプレイイベントを登録する
		if(linkWithProgressBar){ ProgressBarNotificationCenter.OnLinkSpriteAnimation += OnLinkSpriteAnimationEvent; }
	}
	
	//Event Deligation
	private void UnregisterEvent()
	{
		// The same flag is checked as when registering, so changing it at runtime leaves the
		// handler unbalanced.
		if(linkWithProgressBar){ ProgressBarNotificationCenter.OnLinkSpriteAnimation -= OnLinkSpriteAnimationEvent; }
	}
	
	//Event Deligation
	private void OnDestroy()
	{
		UnregisterEvent();
	}

	/// <summary>
	/// プログレスバーを受け取りSpriteAnimeを再生する
	/// </summary>
	/// <param name="type"> ProgressBarType</param>
	private void OnLinkSpriteAnimationEvent(ProgressBarType type){
		if(type == eProgressBar){
			OnPlay();
		}
	}
			
	/// <summary>
	/// アニメーションを再生する
	/// </summary>
	public void OnPlay(){
		// A playing animation is not restarted.
		if(spriteAnimation.isPlaying){
			SE9Logger.LogDebug(gameObject.name + "Animation is already playing");
			return;
		}
		// Reset restarts the animation from its first frame.
		spriteAnimation.Reset();
	}
}
