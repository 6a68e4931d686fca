// Stand-in for NGUI's UIFont: a font asset; here only the dynamic (system TrueType) kind the game builds at run time.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
	public int dynamicFontSize = 16;
	int mSize = 16;

	/// Line height in pixels: the dynamic font size when there is a dynamic font.
	public int size
	{
		get { return (dynamicFont != null) ? dynamicFontSize : mSize; }
		set { if (dynamicFont != null) dynamicFontSize = value; else mSize = value; }
	}
}
