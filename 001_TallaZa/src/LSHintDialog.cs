/*
 * Shows a hint text beside a numbered sprite whose name is built from the tap number, so "2" gives
 * "txt_mojiban_2", which is then set to its native size.
 */
using UnityEngine;
using System.Collections;

public class LSHintDialog : SE9UIDialog
{
    private string baseImageName = "txt_mojiban_{0}";
    public LSUILabel hintMessageLabel;
    public UISprite numberSprite;

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    public void SetDialog(string hint, string tapNumber)
    {
        numberSprite.spriteName = string.Format(baseImageName, tapNumber);
        numberSprite.MakePixelPerfect();
        hintMessageLabel.text = hint;
    }
}
