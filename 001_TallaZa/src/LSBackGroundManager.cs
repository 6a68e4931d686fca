/*
 * Loads the scene's background prefab under the object tagged BackgroundPanel and places the left
 * and right scroll objects just inside the tile intrusion areas. Initialize must run first: it
 * stores the scene config, caches the scroll transforms and the parent, spawns the background,
 * then positions the scrolls. Reset destroys the spawned background and clears the config.
 * MakimonoTweenAnimation tweens one scroll to its recomputed position and, after the same
 * duration, records a one-step scene expansion in player activities.
 */
using UnityEngine;
using System.Collections;
using UniLinq;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.Json;
using LitJson;

public class LSBackGroundManager : SE9Singleton<LSBackGroundManager>
{
	#region const
	private const string LEFT_SCROLL_OBJECT_NAME = "LeftScrollObject";
	private const string RIGHT_SCROLL_OBJECT_NAME = "RightScrollObject";
	#endregion
	
	#region カスタムメソッド
	
	/// <summary>
	/// シーン読み込み時の初期化処理。
	/// </summary>
	public void Initialize()
	{
		Initialize( LSGameManager.Instance.SceneConfig );
	}
	
	/// <summary>
	/// シーン読み込み時の初期化処理。
	/// </summary>
	public void Initialize( SceneCompositionData sceneConfig )
	{
		this.config = sceneConfig;
		
		// The order matters: the config must be stored before the prefab path is read, and the
		// transforms cached before the scrolls are positioned.
		GetReference();
		GenerateBackgroundObject();
		ScrollObjectPositionSetting();
	}
	
	
	/// <summary>
	/// Backgroundをクリアする。
	/// </summary>
	public void Reset()
	{
		if( backgroundObject != null )
		{
			Destroy( backgroundObject );
		}
		
		// After Reset, Initialize must run again before MakimonoTweenAnimation, which reads
		// config.
		this.config = null;
		backgroundObject = null;
	}

	
	#endregion
	
	
	#region private

	private SceneCompositionData config;
	private GameObject backgroundObject;
	private GameObject backgroundParent;
	private Transform leftScrollObjectTransform;
	private Transform rightScrollObjectTransform;

	private void GetReference()
	{
		leftScrollObjectTransform = LSGameManager.Instance.leftScrollObject.transform;
		rightScrollObjectTransform = LSGameManager.Instance.rightScrollObject.transform;
		
		GameObject parentObject = GameObject.FindWithTag ("BackgroundPanel");
		
		backgroundParent = parentObject;
	}

	private void GenerateBackgroundObject()
	{
		string path = config.backgroundObjectPath;
		
		GameObject prefab = Resources.Load<GameObject>(path);
		
		// A prefab that fails to load only logs a warning, so backgroundObject stays null and the
		// scroll positioning still runs.
		if (prefab == null)
		{
			Debug.LogWarning("Failed to load " + path);
			return;
		}

		
		backgroundObject = NGUITools.AddChild(backgroundParent, prefab);
	}

	/// <summary>
	/// ScrollObject位置設定。
	/// </summary>
	private void ScrollObjectPositionSetting()
	{
		leftScrollObjectTransform.localPosition = GetScrollPosition( SectionListDirection.LEFT );
		rightScrollObjectTransform.localPosition = GetScrollPosition( SectionListDirection.RIGHT );
	}

	private Vector3 GetScrollPosition(SectionListDirection direction)
	{
		var scrollPosition = Vector3.zero;
		
		Transform scrollTransform;
		float x;
		
		if( direction == SectionListDirection.LEFT )
		{
			scrollTransform = leftScrollObjectTransform;
			// The left scroll sits 20 units right of the left intrusion area's local x, and the
			// right scroll 20 units left of its own area. The current y and z are kept.
			x = LSTileGenerator.Instance.GetLeftIntrusionAreaLocalXPosition() + 20f;
		}else
		{
			scrollTransform = rightScrollObjectTransform;
			x = LSTileGenerator.Instance.GetRightIntrusionAreaLocalXPosition() - 20f;
		}

		var y = scrollTransform.localPosition.y;
		var z = scrollTransform.localPosition.z;
		
		scrollPosition = new Vector3( x , y , z );
		
		return scrollPosition;
	}
	
	public void MakimonoTweenAnimation(SectionListDirection direction)
	{
		var animObject = (direction==SectionListDirection.LEFT) ? 
			leftScrollObjectTransform.gameObject : 
			rightScrollObjectTransform.gameObject;
		
		TweenPosition.Begin( animObject , config.tweenAnimationDuration , GetScrollPosition( direction ) );
		// The tween and the wait share config.tweenAnimationDuration, so ExpandScene is recorded
		// once the tween's duration has passed.
		StartCoroutine( AddActionExpandScene( config.tweenAnimationDuration ) );
	}

	/// <summary>
	/// 指定した時間まったのち拡張アクションを取得に行く処理。
	/// </summary>
	private IEnumerator AddActionExpandScene( float waitTime )
	{
		yield return new WaitForSeconds(waitTime);
		LSGameManager.GameContext.Street.PlayerActivities.ExpandScene( ( int )LSGameManager.CurrentScene , 1 );
	}

	#endregion
}
