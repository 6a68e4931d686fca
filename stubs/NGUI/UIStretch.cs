// Stand-in for NGUI's UIStretch (with the game's ReStretch): scales its object to a part of the screen in UI units.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight, FillKeepingRatio, FitInternalKeepingRatio }

	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;
	/// Size of the stretched content at scale 1, used by the ratio-keeping styles.
	public Vector2 initialSize = Vector2.one;

	void Update()
	{
		ReStretch();
	}

	/// Applies the stretch now.
	public void ReStretch()
	{
		if (style == Style.None) return;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		float adjustment = (root != null) ? root.GetPixelSizeAdjustment(Screen.height) : 1f;
		float rectWidth = Screen.width * adjustment;
		float rectHeight = Screen.height * adjustment;

		Transform t = transform;
		Vector3 scale = t.localScale;
		if (style == Style.BasedOnHeight)
		{
			scale.x = relativeSize.x * rectHeight;
			scale.y = relativeSize.y * rectHeight;
		}
		else if (style == Style.FillKeepingRatio || style == Style.FitInternalKeepingRatio)
		{
			float screenRatio = rectWidth / rectHeight;
			float imageRatio = initialSize.x / initialSize.y;
			bool byWidth = (style == Style.FillKeepingRatio) ? (imageRatio < screenRatio) : (imageRatio > screenRatio);
			float f = byWidth ? rectWidth / initialSize.x : rectHeight / initialSize.y;
			scale.x = relativeSize.x * initialSize.x * f;
			scale.y = relativeSize.y * initialSize.y * f;
		}
		else
		{
			if (style == Style.Both || style == Style.Horizontal) scale.x = relativeSize.x * rectWidth;
			if (style == Style.Both || style == Style.Vertical) scale.y = relativeSize.y * rectHeight;
		}
		if (t.localScale != scale) t.localScale = scale;
	}
}
