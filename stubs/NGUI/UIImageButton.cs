// Stand-in for NGUI's UIImageButton: a button that shows the normal, hover, pressed or disabled sprite of its target.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mEnabled = true;

	/// A disabled button takes no clicks: its collider (when it has one) is turned off.
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return (col != null) ? col.enabled : mEnabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			if (mEnabled != value || col != null)
			{
				mEnabled = value;
				UpdateImage();
			}
		}
	}

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	void OnEnable() { UpdateImage(); }

	/// Shows the sprite for the current state.
	public void UpdateImage()
	{
		if (target == null) return;
		target.spriteName = isEnabled ? normalSprite : disabledSprite;
		target.MakePixelPerfect();
	}

	void OnHover(bool isOver)
	{
		if (isEnabled && target != null)
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}

	void OnPress(bool pressed)
	{
		if (pressed && isEnabled && target != null)
		{
			target.spriteName = pressedSprite;
			target.MakePixelPerfect();
		}
		else UpdateImage();
	}
}
