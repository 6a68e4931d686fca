/*
 * A UITweener that blends the multiply colour of the first SsSprite in this object or its children
 * from from to to as the tween factor advances.
 */
using UnityEngine;

/// <summary>
/// Tween:SSSpriteの色を動かすスクリプト
/// </summary>
public class TweenSsSpriteColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	
	private SsSprite sprite;
	
	/// <summary>
	/// 色（表示取得）
	/// </summary>
	public Color Color
	{
		get
		{
			if (sprite != null)
			{
				return sprite.mulColor;
			}
			
			// Without a sprite the getter reports black and the setter does nothing, so Begin
			// would start from black.
			return Color.black;
		}
		set
		{
			if (sprite != null)
			{
				sprite.mulColor = value;
			}
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		sprite = GetComponentInChildren<SsSprite>();
	}
	
	/// <summary>
	/// Tween更新処理
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		// Color.Lerp clamps factor to 0..1; from white to black, factor 0.5 gives (0.5, 0.5, 0.5,
		// 1).
		this.Color = Color.Lerp(from, to, factor);
	}
	
	/// <summary>
	/// 色の変化を開始する
	/// </summary>
	/// <param name="go">変化対象ゲームオブジェクト</param>
	/// <param name="duration">変化時間（秒）</param>
	/// <param name="color">変化後の色</param>
	static public TweenSsSpriteColor Begin(GameObject go, float duration, Color color)
	{
		TweenSsSpriteColor comp = Begin<TweenSsSpriteColor>(go, duration);
		comp.from = comp.Color;
		comp.to = color;
		
		// A zero or negative duration jumps straight to the end colour and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		
		return comp;
	}
}
