/*
 * Runs a timed carnival event from one scene object. Once started, it plays an intro animation and
 * background music, throws a staggered row of characters with physics pushes, and starts pooled
 * melody objects across the visible scroll range. When the intro finishes, a status bar gauge
 * shrinks over 40 wall-clock seconds while its colour cycles. When the gauge empties,
 * CloseCarnival stops every coroutine, returns the melodies to the pool and raises
 * OnCarnivalStateChanged(false). Instance creates the object from a prefab if none exists, and
 * Awake parks it inactive. CloseCarnival relies on StartCarnival having run first, since only the
 * start sequence builds the melodies list.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

public class Carnival : MonoBehaviour {

	/// <summary>
	/// Keys for ObjectPool; melody is the only pool Awake registers.
	/// </summary>
	public enum ObjectPoolType { melody }

	/// <summary>
	/// Selects which channel a RainbowEffectLoop pass animates; ease-out passes move on red to
	/// green, green to blue and blue to red.
	/// </summary>
	private enum RGB
	{
		red,
		green,
		blue
	}

	/// <summary>
	/// One instance is shared by every colour pass of a gauge effect, so a channel set by one pass
	/// keeps its value while other passes animate theirs.
	/// </summary>
	private class RainbowEffectColorElementKeeper
	{
		public float red = 0f;
		public float green = 0f;
		public float blue = 0f;
		public float alpha = 0f;

		public RainbowEffectColorElementKeeper (float red, float green, float blue, float alpha)
		{
			this.red = red;  
			this.green = green;
			this.blue = blue;
			this.alpha = alpha;
		}
	}

	private const string		CARNIVAL_RESOURCE_PATH = "Prefab/Carnival/Carnival";
	private const float CARNIVAL_OPEN_TIME = 40;  // カーニバルが開く時間
	private const float START_CARNIVAL_BACKGROUND_EFFECT_INTERVAL = 0.5f;
	private const float BACKGROUND_EFFECT_INTERVAL = 5.0f;
	private const float CARNIVAL_START_TEXTURE_CHANGE_INTERVAL = 0.2f;
	/// <summary>
	/// Path under the status bar controller's transform, given to Transform.Find in Awake;
	/// StatusBarEffect shrinks the gauge found there.
	/// </summary>
	private const string MELODY_STATUS_SPRITE_NAME = "root_onpu/Sprite (statusbar_onpu_gauge_orange)";
	
	private readonly Vector3 OPENING_POSITION = new Vector3(0, 0, -600);
	[SerializeField]
	private CharacterSprite[] characterSprite;
	[SerializeField]
	private Vector3[] characterPosition;
	/// <summary>
	/// The horizontal push is drawn between forceMinX and forceMaxX, and its sign follows the
	/// sprite's facing; forceY is the fixed vertical part.
	/// </summary>
	public float forceMinX;
	public float forceMaxX;
	public float forceY;
	[SerializeField]
	private int backgroundMelodyCountPerSection = 3;
	[SerializeField]
	private SsSprite startCarnivalAnimation;
	// AlphaがCarnivalSkyChangerのTextureをマスクするObjct
	[SerializeField]
	private GameObject CarnivalBackgroundSkyAlphaPrevention;
	[SerializeField]
	private CarnivalSkyChanger startCarnivalBackground;
	[SerializeField]
	private SsSprite[] melodyAnimations;
	public AnimationCurve easeIn;
	public AnimationCurve easeOut;
	public AnimationCurve shortEaseIn;
	public AnimationCurve shortEaseOut;
	/// <summary>
	/// Raised with true at the end of StartCarnival and with false at the end of CloseCarnival.
	/// </summary>
	public event Action<bool> OnCarnivalStateChanged;
	
	private UISprite melodyStatusSprite;
	private List<MoveMelody> melodies;
	private LSBGMPlayerBase bgmPlayer;

	public IDictionary<ObjectPoolType, SE9GenericObjectPool<GameObject>> ObjectPool { get; private set; }

	// カーニバルを開催しているかどうかを判定するためのフラグ
	public bool IsCarnivalOpen { get; private set; }

	#region Singleton
	private static Carnival instance;
	public static Carnival Instance {
		// Prefers a Carnival already in the scene and only loads and instantiates the prefab when
		// none is found.
		get{
			if(instance == null) {
				instance = GameObject.FindObjectOfType( typeof(Carnival)) as Carnival;
			}
			
			if(instance == null) {
				GameObject go = Instantiate(Resources.Load( CARNIVAL_RESOURCE_PATH)) as GameObject;
				instance = go.GetComponent(typeof(Carnival)) as Carnival;
			}
			
			return instance;
		}
	}
	#endregion

	/// <summary>
	/// Requires an LSStatusBarController in the scene with the gauge sprite at
	/// MELODY_STATUS_SPRITE_NAME.
	/// </summary>
	void Awake(){
		var statusBarController = FindObjectOfType(typeof(LSStatusBarController)) as LSStatusBarController;
		melodyStatusSprite = statusBarController.transform.Find(MELODY_STATUS_SPRITE_NAME).GetComponent(typeof(UISprite)) as UISprite;
		this.bgmPlayer = this.GetComponent<LSBGMPlayerBase>();
		IsCarnivalOpen = false;
		transform.parent = LSGameManager.Instance.StaticUI2dCamera.transform;
		transform.localPosition = OPENING_POSITION;
		transform.localScale = Vector3.one;
		gameObject.layer = LayerMask.NameToLayer("StaticUI");
		ObjectPool =
			new Dictionary<ObjectPoolType, SE9GenericObjectPool<GameObject>> ();
		var melodyPool = new SE9GenericObjectPool<GameObject> ();
		// Each new melody copies a randomly chosen melodyAnimations entry and is parented to the
		// game background, not to this object.
		melodyPool.CreateLogic = () => {
			// メロディを生成するレイヤーはUICamera3Dの描画対象レイヤー内にあたるLayerを設定する必要がある
			int index = UnityEngine.Random.Range(0, melodyAnimations.Length);
			GameObject melody = Instantiate(melodyAnimations[index].gameObject) as GameObject;
			melody.transform.parent = LSGameManager.Instance.backGround.transform;
			melody.layer = LayerMask.NameToLayer("UICamera3D");
			return melody;
		};
		// Pooled melodies are only hidden on save and shown on get; nothing else is reset between
		// uses.
		melodyPool.SaveLogic = (obj) => {
			obj.SetActive(false);
			return obj;
		};
		melodyPool.GetLogic = (obj) => {
			obj.SetActive(true);
			return obj;
		};
		ObjectPool.Add (ObjectPoolType.melody, melodyPool);
		// Stays hidden until StartCarnival reactivates it.
		gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Coroutines only start on an active GameObject, so SetActive(true) must come before the
	/// StartCoroutine calls. IsCarnivalOpen is set first so that RainbowEffectLoop's guard and
	/// listeners see the open state.
	/// </summary>
	public void StartCarnival() {
		
		LSGameManager.GameContext.Street.PlayerActivities.CarnivalStart(1);
		
		IsCarnivalOpen = true;
		gameObject.SetActive(true);
		bgmPlayer.Play();
		CarnivalBackgroundSkyAlphaPrevention.SetActive(true);
		startCarnivalBackground.gameObject.SetActive(true);
		startCarnivalBackground.StartCarnivalSkyChange(CARNIVAL_START_TEXTURE_CHANGE_INTERVAL);
		startCarnivalAnimation.gameObject.SetActive(true);
		startCarnivalAnimation.AnimFrame = 0f;
		startCarnivalAnimation.PlayCount = 1;
		// The intro plays once, and its finish callback starts the gauge countdown, so the 40
		// seconds run from the end of this animation.
		startCarnivalAnimation.AnimationFinished = (SsSprite sprite) => {
			OnStartCarnivalAnimationEnd();	
		};
		startCarnivalAnimation.Play();
		SoundManager.Instance.PlaySe(SoundManager.SeType.se06);
		StartCoroutine (MakeBackgroundSwingMelody ());
		StartCoroutine(CarnivalAnimation());
		APISingletonModel<LogActionAPI>.Instance.LogCarnivalStarted();
		
		if(OnCarnivalStateChanged != null) OnCarnivalStateChanged(true);
	}
	
	IEnumerator CarnivalAnimation() {
		
		// 0.8秒待ちを入れることでSEのジャキーンにタイミングを合わせている
		yield return new WaitForSeconds(0.8f);
		
		// i is the slot in characterSprite and characterPosition; slot 2 and above map to player
		// character i - 2.
		int i = 0;
		var charaList = LSGameManager.GameContext.ActiveStreet.PlayerCharacters;
		
		foreach (var sprite in characterSprite)
		{
			
			if (i == 0) 
			{
				// Aliceのモデルを代入
				sprite.SetModel (LSGameManager.GameContext.Characters.Get(characters_id.Alice), true);
				sprite.SetBaseMotion (CharacterMotionType.Swing);
			} 
			else if (i == 1) 
			{
				sprite.SetModel(LSGameManager.GameContext.Characters.Get(characters_id.Lewis), true);
				sprite.SetBaseMotion(CharacterMotionType.Yeah);
			}
			else 
			{
				// A sprite past the player character count gets no new model and no push, but it
				// is still placed and shown below.
				if(charaList.Count > (i - 2)) {
				
					if(charaList.ElementAt(i - 2).PlayerCharactersClass == player_characters_player_characters_class.Unique) 
					{
						// A Unique character's slot is skipped: the index advances, the sprite is
						// left as it was, and there is no 0.1 s wait.
						i += 1;
						continue;
					}
					else 
					{	
						sprite.SetModel (charaList.ElementAt(i - 2), true);
					}
					
					// その他のキャラをスワップ・スキップさせる
					if ((i - 2) % 2 == 0) 
					{
						sprite.SetBaseMotion (CharacterMotionType.Happy);
					} 
					else 
					{
						sprite.SetBaseMotion (CharacterMotionType.Skip);
					}
				}
				
			}
			
			sprite.transform.localPosition = characterPosition [i];
			
			sprite.gameObject.SetActive (true);
			// The flip is set before IsDirectRightSide is read below, and that property picks the
			// push direction.
			sprite.SetHFlip (-sprite.gameObject.transform.localPosition);
			
			// 力を与える
			float range = UnityEngine.Random.Range (forceMinX, forceMaxX);
			Vector3 power = new Vector3 (range, forceY, 0);
			if (!sprite.IsDirectRightSide) 
			{
				power.Set (-range, forceY, 0);
			}
			// For slots 0 and 1, i - 2 is negative, so this always holds; later slots get physics
			// only when a player character exists for them.
			if (charaList.Count > i - 2) {
				sprite.gameObject.rigidbody.isKinematic = false;
				sprite.gameObject.rigidbody.useGravity = true;
				sprite.gameObject.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				sprite.gameObject.rigidbody.AddForce (power);
			}
			yield return new WaitForSeconds (0.1f);
			
			i++;
			
		}
		
		yield return null;
	}

	private void OnStartCarnivalAnimationEnd() {
		startCarnivalAnimation.gameObject.SetActive(false);
		startCarnivalBackground.gameObject.SetActive(false);
		CarnivalBackgroundSkyAlphaPrevention.SetActive(false);
		OpenCarnival();
	}

	private void OpenCarnival() {
		StartCoroutine(StatusBarEffect());
	}

	/// <summary>
	/// Starts one melody for every spacing step from the left to the right local scroll bound,
	/// endpoints included; bounds 0 and 600 with spacing 200 start four. The loop value only counts
	/// melodies and positions none of them, and every melody is kept in melodies so CloseCarnival
	/// can return it.
	/// </summary>
	IEnumerator MakeBackgroundSwingMelody() {
		melodies = new List<MoveMelody> ();
		LSScrollManager scrollManager = LSScrollManager.Instance;
		float rightScreenX = scrollManager.RightLocalBoundX;
		float melodyInterval = LSSectionManager.SECTION_WIDTH / backgroundMelodyCountPerSection;
		for(float i = scrollManager.LeftLocalBoundX; i <= rightScreenX; i += melodyInterval) {
			GameObject melody = ObjectPool [ObjectPoolType.melody].Get(false);
			melody.SetActive(true);
			MoveMelody moveMelody = melody.GetComponent (typeof(MoveMelody)) as MoveMelody;
			melodies.Add (moveMelody);
			moveMelody.StartSpawnCycle();
		}
		yield return null;
	}
	
	/// <summary>
	/// Gets the melody interval.
	/// 
	/// 楽譜生成処理にて、カーニバル中の楽譜生成間隔
	/// </summary>
	/// <returns>The melody interval.</returns>
	/// <param name="melodyCount">Melody count.</param>
	float GetMelodyInterval(int melodyCount) {
		// Divides the absolute X span between the minimum and maximum section by melodyCount; a
		// span of 3000 with 10 melodies gives 300.
		int endSectionNum = LSGameManager.sectionManager.MaxSectionNumber;
		float endSectionX = LSMoveObjectUtil.ConvertSectionNumberToXPosition (endSectionNum);
		int startSectionNum = LSGameManager.sectionManager.MinimumSectionNumber;
		float startSectionX = LSMoveObjectUtil.ConvertSectionNumberToXPosition (startSectionNum);
		return Mathf.Abs ((endSectionX - startSectionX) / melodyCount);
	}
	
	/// <summary>
	/// Measures elapsed time with LSDateTime.JapanNow instead of summing frame time, and scales the
	/// gauge's X from 140 by the fraction of time left. At 10 s, (40 - 10) / 40 = 0.75 gives 105,
	/// and the clamp keeps the scale at 0.0001 or more.
	/// </summary>
	IEnumerator StatusBarEffect() {
		melodyStatusSprite.transform.localScale = new Vector3 (140, melodyStatusSprite.transform.localScale.y, melodyStatusSprite.transform.localScale.z);
		StartCoroutine (RainbowEffectLoop (melodyStatusSprite, RGB.green, 0.5f, new RainbowEffectColorElementKeeper (1, 1, 1, 1), true, shortEaseIn, shortEaseOut));
		float elapsedTime = 0f;
		DateTime carnivalStartTime = LSDateTime.JapanNow;
		TimeSpan elapsed;
		while (elapsedTime < CARNIVAL_OPEN_TIME) {
			elapsed = new TimeSpan(LSDateTime.JapanNow.Ticks - carnivalStartTime.Ticks);
			elapsedTime = (float)elapsed.TotalSeconds;
			float perValue = Mathf.Clamp ((CARNIVAL_OPEN_TIME - elapsedTime) / CARNIVAL_OPEN_TIME, 0.0001f, 1f);
			float statusBarXscale = 140 * perValue;
			melodyStatusSprite.transform.localScale = new Vector3(statusBarXscale, melodyStatusSprite.transform.localScale.y, melodyStatusSprite.transform.localScale.z);
			yield return new WaitForSeconds(Time.deltaTime);
		}
		// Leaves the gauge at the clamp's floor width and white before closing.
		melodyStatusSprite.transform.localScale = new Vector3 (0.0001f, melodyStatusSprite.transform.localScale.y, melodyStatusSprite.transform.localScale.z);
		melodyStatusSprite.color = Color.white;

		CloseCarnival ();
	}
	

	
	/// <summary>
	/// Animates one channel of the shared colour along a curve evaluated at the seconds elapsed in
	/// the pass, for effectInterval seconds. An ease-out pass then starts an ease-out pass for the
	/// next channel and an ease-in pass for its own channel. The ease-in pass starts nothing
	/// further. The chain runs until IsCarnivalOpen is false when a pass begins, or until
	/// StopAllCoroutines ends the passes in progress.
	/// </summary>
	IEnumerator RainbowEffectLoop(UISprite sprite, RGB targetColor, float effectInterval, RainbowEffectColorElementKeeper colorElement, 
		                              bool isEaseOut, AnimationCurve easeIn, AnimationCurve easeOut) {
		if (!IsCarnivalOpen) {
			// カーニバル終了で止めるよう
			yield break;
		}

		AnimationCurve animCurve = isEaseOut ? easeOut : easeIn;
		float time = 0f;
		while(time < effectInterval) {
			switch(targetColor) {
			case RGB.red:
				colorElement.red = animCurve.Evaluate(time);
				break;
			case RGB.green:
				colorElement.green = animCurve.Evaluate(time);
				break;
			case RGB.blue:
				colorElement.blue = animCurve.Evaluate(time);
				break;
			}
			sprite.color = new Color(colorElement.red, colorElement.green, colorElement.blue, colorElement.alpha);
			time += Time.deltaTime;
			yield return null;
		}

		if(isEaseOut) {
			switch(targetColor) {
			case RGB.red:
				StartCoroutine(RainbowEffectLoop(sprite, RGB.green, effectInterval, colorElement, isEaseOut, easeIn, easeOut));
				break;
			case RGB.green:
				StartCoroutine(RainbowEffectLoop(sprite, RGB.blue, effectInterval, colorElement, isEaseOut, easeIn, easeOut));
				break;
			case RGB.blue:
				StartCoroutine(RainbowEffectLoop(sprite, RGB.red, effectInterval, colorElement, isEaseOut, easeIn, easeOut));
				break;
			}
			StartCoroutine(RainbowEffectLoop(sprite, targetColor, effectInterval, colorElement, !isEaseOut, easeIn, easeOut));
		}
	}
	
	/// <summary>
	/// Also stops the gauge countdown and every colour pass. melodies must already be built by
	/// StartCarnival, because it is iterated here and then set to null.
	/// </summary>
	public void CloseCarnival() {
		StopAllCoroutines();
		IsCarnivalOpen = false;
		this.bgmPlayer.Stop();
		melodyStatusSprite.color = Color.white;
		
		foreach (var melody in melodies) {
			melody.CancelSpawnCycle();
			ObjectPool [ObjectPoolType.melody].Save (melody.gameObject);
		}
		
		melodies = null;
		
		if(OnCarnivalStateChanged != null) OnCarnivalStateChanged(false);
	}
}
