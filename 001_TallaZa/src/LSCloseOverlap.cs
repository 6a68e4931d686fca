/*
 * An overlap with a close button; its mask and the button's collider are always toggled together,
 * so the button cannot be tapped while masked, and a tap runs the optional OnCloseBtnTap handler
 * before closing.
 */
using UnityEngine;
using System.Collections;

public class LSCloseOverlap : SE9UIOverlap
{
    public GameObject closeButton;
    public GameObject buttonMask;

    public System.Action OnCloseBtnTap;

    protected override System.Collections.IEnumerator OnShow()
    {
        HideMask();
        yield return StartCoroutine(base.OnShow());
    }

    public override void Reset()
    {
        base.Reset();
        // Clearing the handler on reset keeps a reused overlap from running an earlier caller's
        // callback.
        OnCloseBtnTap = null;
    }

    public void ShowMask()
    {
        VisibleMask(true);
    }

    public void HideMask()
    {
        VisibleMask(false);
    }

    private void VisibleMask(bool isVisible)
    {
        buttonMask.SetActive(isVisible);
        closeButton.GetComponent<Collider>().enabled = !isVisible;
    }


    void CloseButton_Tap()
    {
        if (OnCloseBtnTap != null)
        {
            this.OnCloseBtnTap();
        }
        this.Close();
    }
}
