// Stand-in for NGUI's UISlider: a 0..1 value shown by the fill (or width) of its foreground.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public Vector2 fullSize = Vector2.zero;
	float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			rawValue = Mathf.Clamp01(value);
			if (foreground == null) return;
			UISprite sprite = foreground.GetComponent<UISprite>();
			if (sprite != null && sprite.type == UISprite.Type.Filled)
			{
				sprite.fillAmount = rawValue;
			}
			else if (fullSize.x > 0f)
			{
				Vector3 scale = foreground.localScale;
				scale.x = fullSize.x * rawValue;
				foreground.localScale = scale;
			}
		}
	}
}
