// Stand-in for NGUI's UIInput: a text field; its label shows the text, or the default text while it is empty.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	string mText = "";
	string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			UpdateLabel();
		}
	}

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mText) ? mDefaultText : mText;
	}
}
