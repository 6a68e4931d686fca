/*
 * A message dialog with a title label, a message label, an image sprite and an OK button. Clicking
 * OK passes this dialog's GameObject to OnOkClick and then closes the dialog. Close clears the
 * callback, so a callback attached earlier is not kept after closing.
 */
using UnityEngine;
using System;
using System.Collections;
using TallaZa.Data;

public class LSFishDialog : SE9UIDialog
{
    public Action<GameObject> OnOkClick;
    public LSUILabel       mTitleLabel;
    public LSUILabel       messageLabel;
    public UISprite        imageSprite;

    public GameObject      okButton;

    public Vector2         maxSpriteSize = new Vector2(200f, 150f);

#region Initialize

    /// <summary>
    /// Both labels start blank, so no text set in the scene shows before SetTitle or SetMessage is
    /// called.
    /// </summary>
    protected override void Awake() {
        SetTitle(string.Empty);
        SetMessage(string.Empty);
    }

	#endregion

	#region Displaying

	protected override IEnumerator OnShow() {
		yield return StartCoroutine(base.OnShow());
	}

	#endregion

	public override void Close()
	{		// 紐付けてあったコールバックをクリア
		OnOkClick = null;
		base.Close();
	}

	// タイトルをセットする
	public void SetTitle(string pTitle)
	{
        mTitleLabel.text = pTitle;
	}
	
	// 本文をセットする
	public void SetMessage(string pText)
	{
		messageLabel.text = pText;
	}

    // 画像をセットする
    public void SetImage(UIAtlas atlas, string spriteName, Vector3 position)
    {
        imageSprite.atlas = atlas;
        imageSprite.spriteName = spriteName;
        // The sprite is scaled to fit maxSpriteSize, which is 200 by 150 by default.
        SE9UnityTools.AdjustSpriteSize(imageSprite, maxSpriteSize);
    }

	// 「OK」ボタンをクリック
	private void Ok_Click(GameObject sender)
	{
		// The callback is invoked before Close, because Close sets OnOkClick to null.
		if (OnOkClick != null)
			OnOkClick(gameObject);

		Close();
	}
}
