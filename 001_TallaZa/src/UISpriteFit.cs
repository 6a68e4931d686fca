/*
 * Rescales its transform so a sprite keeps its texture aspect ratio against targetSize. ReFit runs
 * each Update or LateUpdate, depending on fitTiming, in edit mode as well. It measures the
 * sprite's outer UV in texture pixels, compares that width/height ratio with targetSize's ratio,
 * then sets one axis to the target and derives the other from the UV ratio.
 */
using UnityEngine;

[ExecuteInEditMode]
/// <summary>
/// UISpriteのトリミング処理時にPixelPerfectに調整した画像が
/// 引き伸ばし/縮小されてしまうのを回避して表示できるようにするスクリプト
/// </summary>
public class UISpriteFit : MonoBehaviour 
{
	public enum Style
	{
		/// <summary>
        /// targetSizeをUVの外枠として生成するUVから塗りつぶすUV(はみ出す)
		/// </summary>
		FillInternal,
		/// <summary>
        /// targetSizeをUVの内枠として生成するUVに足りない分を塗りつぶすUV(テクスチャ外も使う)
		/// </summary>
		FillExternal,
	}

	public enum FitTiming
	{
		Update,
		LateUpdate,
	}

	public Style style;
    public FitTiming fitTiming;
	
	public UISprite sprite;
	public Vector2 targetSize = Vector2.one;

	Transform cachedTrans;

	void Awake()
	{
		cachedTrans = transform;
	}

	void Update()
	{
		if( fitTiming == FitTiming.Update)
		{
			ReFit();
		}
	}
	
	void LateUpdate()
	{
		if (fitTiming == FitTiming.LateUpdate)
		{
			ReFit();
		}
	}

	void ReFit()
	{
		if (sprite == null) { sprite = GetComponent<UISprite>(); }
		if (sprite == null) return;

		var sa = sprite.GetAtlasSprite();

		if (sprite.atlas == null || sa == null) return;


		var uvRect = NGUIMath.ConvertToPixels(sprite.outerUV, sprite.mainTexture.width, sprite.mainTexture.height, false);

		var uvSize = new Vector2(uvRect.width, uvRect.height);

		var targetRatio = targetSize.x / targetSize.y;
		var baseRatio = uvSize.x / uvSize.y;

		var hmFit = false;

		switch (style) 
		{
		case Style.FillInternal:
			if (baseRatio > targetRatio)
                hmFit = true;
			break;

		case Style.FillExternal:
			if (baseRatio < targetRatio)
                hmFit = true;
			break;
		}

        var newScaleV2 = ( Vector2 )cachedTrans.localScale;
		
		// hmFit fixes the width. Example with a 200x100 UV and a 100x100 target: FillInternal (2 >
		// 1) gives 100x50, while FillExternal (2 is not < 1) fixes the height and gives 200x100.
		if ( hmFit )
		{
			newScaleV2.x = targetSize.x;
			newScaleV2.y  = uvSize.y * (targetSize.x / uvSize.x);
		}
		else
		{
			newScaleV2.x = uvSize.x * (targetSize.y / uvSize.y);
			newScaleV2.y = targetSize.y;
		}

        cachedTrans.localScale = ( Vector3 )newScaleV2;
	}
}
