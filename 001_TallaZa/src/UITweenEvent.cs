/*
 * Plays a UITweener on this object on request. Process shows the sprite, can swap its sprite name
 * and plays the tween. ProcessFromPosition first rebases a TweenPosition from a given start, and
 * Finish restores the idle state. The tweener's enabled flag serves as the running marker, and
 * Start and Finish clear it.
 */
using UnityEngine;

/// <summary>
/// アタッチされているゲームオブジェクトのスパライトTweenを呼び出すクラス
/// 
/// Tweenの使い方
/// http://www.tasharen.com/forum/index.php?topic=3026.0
/// </summary>
public class UITweenEvent : MonoBehaviour {
	
	public string iconName;						//Tween開始後のスプライトのアイコン名
	public bool resetTweenerOnEnd = false;		//Tween終了後にTweenを初期状態に戻す
	public bool keepActiveOnTweenEnd = false;	//Tween終了後にアタッチしたゲームオブジェクトを表示したままにする
	public bool hideSpriteWhenInactive = false;	//Tweenを開始しない場合は、スプライトを非表示にする
	public bool useWithLSIcon = false;			//TweenEventにLSIconを使用する。（現在はフキダシ用）パフォーマンスが低下するため、LSIconを使用しない場合はチェックを外す
	
	public Vector3 tweenAmount;
	
	// Components
	private UITweener tweener;
	private UISprite sprite;
	private LSIcon icon;
	
	// Use this for initialization
	void Start () {
		// Process and ProcessFromPosition call Start when no tweener is cached yet, so this guard
		// keeps a later run from redoing the setup.
		if(tweener != null){ return; }
		tweener = GetComponent<UITweener>();
		sprite = GetComponent<UISprite>();
		
		if(tweener == null || sprite == null){
			SE9Logger.LogDebug("UITween or UISprite component null on " + gameObject.name);
		}
		
		if(useWithLSIcon){
			icon = GetComponent<LSIcon>();
		}
		
		//Tween非実行状態でのスプライトの表示・非表示
		sprite.enabled = !hideSpriteWhenInactive;
		//Start時点で実行させないようにする
		tweener.enabled = false;
	}
	
	/// <summary>
	/// Tween アニメーション　開始 
	/// </summary>
	private void Process()
	{
		SE9Logger.LogDebug("Launch tween anim");
		if(tweener == null){ Start(); }
		// A tweener that is still enabled is mid-tween, so a second request is ignored.
		if(tweener.enabled){ return; }
		sprite.enabled = true;
		if(!string.IsNullOrEmpty(iconName)){ sprite.spriteName = iconName; }
		tweener.Play(true);
	}
	
	/// <summary>
	/// Tween アニメーションを　指定開始位置から開始 
	/// </summary>
	/// <param name="startPosition">開始位置</param>
	private void ProcessFromPosition(Vector3 startPosition)
	{
		SE9Logger.LogDebug("Launch tween anim at position + " + startPosition);
		if(tweener == null){ Start(); }
		if(tweener.enabled){ return; }
		//local positionを修正
		transform.localPosition = startPosition;
		// The cast needs the tweener to be a TweenPosition. With startPosition (0,10,0) and
		// tweenAmount (0,50,0), the tween runs from (0,10,0) to (0,60,0).
		TweenPosition pos = tweener as TweenPosition;
		pos.from = startPosition;
		pos.to = startPosition + tweenAmount;
		//Tween Start!
		Process();
	}
	
	/// <summary>
	/// Tween終了時に呼び出されるメソッド
	/// </summary>
	private void Finish()
	{
		SE9Logger.LogDebug("tween has finished");
		//Sprite を非表示・表示
		sprite.enabled = !hideSpriteWhenInactive;
		tweener.enabled = false;
		
		if(resetTweenerOnEnd){ tweener.Reset(); }
		// keepActiveOnTweenEnd defaults to false, so by default the object deactivates when the
		// tween ends.
		gameObject.SetActive(keepActiveOnTweenEnd);
		if (icon) {
			icon.IsAvailable = true;
		}
	}
}
