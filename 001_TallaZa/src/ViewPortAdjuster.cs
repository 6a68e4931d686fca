/*
 * Letterboxes or pillarboxes a camera each frame: ViewPortHeight and ViewPortAspect turn the
 * screen ratio and manualRatio into a centred viewport rectangle, which Update writes to the
 * camera's rect when it differs.
 */
using UnityEngine;

/// <summary>
/// ビューポートの調整を行うスクリプト
/// </summary>
public class ViewPortAdjuster : MonoBehaviour
{
	// Transform キャッシュ
	private Transform trans;
	
	/// <summary>
	/// 調整するカメラ
	/// </summary>
	private Camera cam;
	
	/// <summary>
	/// 調整形式の種類
	/// </summary>
	public enum AdjustmentStyle
	{
		None = 0,
		FixedRatio = 1,
		EnsureMoreThanFixedRatio = 2,
	}
	
	/// <summary>
	/// 調整形式
	/// </summary>
	public AdjustmentStyle adjustmentStyle;

	/// <summary>
	/// 基準縦横比
	/// </summary>
	public float manualRatio = 1.5f;
	
	/// <summary>
	/// ビューポートの高さ
	/// </summary>
	public float ViewPortHeight
	{
		get
		{
			switch (this.adjustmentStyle)
			{
			case AdjustmentStyle.None:
				break;
			case AdjustmentStyle.FixedRatio:
			case AdjustmentStyle.EnsureMoreThanFixedRatio:
				// 画面の比率を求める
				float ratio = (float)Screen.width / (float)Screen.height;
				// For a 1024x768 screen (ratio 1.333) and manualRatio 1.5 the height is 1.333 /
				// 1.5 = 0.889; an exactly equal ratio, like the None style, falls through to 1.
				if (ratio > manualRatio)
				{
					// 基準値よりワイドなのでビューポートの調整は不要
					return 1f;
				}
				else if (ratio < this.manualRatio)
				{
					// 基準値よりナローなのでビューポートの調整が必要
					return ratio / this.manualRatio;
				}
				break;
			}
			return 1f;
		}
	}
	
	/// <summary>
	/// ビューポートの縦横比
	/// </summary>
	public float ViewPortAspect
	{
		get
		{
			// 表示比率
			float ratio = (float)Screen.width / (float)Screen.height;
			// FixedRatio always reports manualRatio, while EnsureMoreThanFixedRatio uses it only
			// on narrower screens and gives wider ones their own ratio, which fills the full
			// width.
			if (adjustmentStyle == AdjustmentStyle.FixedRatio)
			{
				return this.manualRatio;
			} else if (adjustmentStyle == AdjustmentStyle.EnsureMoreThanFixedRatio && ratio < this.manualRatio) {
				return this.manualRatio;
			} else
			{
				return ratio;
			}
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// 参照を参照変数にキャッシュする
		trans = transform;
		cam = camera;
	}
	
	/// <summary>
	/// 毎フレーム呼び出し
	/// </summary>
	void Update()
	{
		if (trans != null && cam != null)
		{
			float viewPortHeight = this.ViewPortHeight;
			float viewPortAspect = this.ViewPortAspect;
			// Width in screen fractions is height × aspect ÷ display aspect: a 1920x1080 screen
			// (1.778) with FixedRatio 1.5 gives height 1 and width 0.844, so the rect spans x from
			// 0.078 to 0.922.
			if (viewPortHeight > 0 && viewPortAspect > 0) {
				// ディスプレイのアスペクト比を求める
				float displayAspect = (float)Screen.width / (float)Screen.height;
				// ビューポートの横幅を求める
				float viewportWidth = viewPortHeight * viewPortAspect / displayAspect;
				// ビューポートの Rect を作る
				Rect viewPortRect = new Rect(0.5f - viewportWidth / 2.0f, 0.5f - viewPortHeight / 2.0f, viewportWidth, viewPortHeight);
				Rect rect = cam.rect;
				// Writing only on change avoids reassigning the camera rect every frame.
				if(viewPortRect != rect)
				{
					cam.rect = viewPortRect;
				} 
			}
		}
	}
}
