/*
 * Last row of the ranking list, holding only a tinted mask that can be shown or hidden.
 */
using UnityEngine;

public class LSRankingListViewItem_Last : SE9UIListViewItem
{
    [SerializeField]
    private UITexture maskTexture;
    [SerializeField]
    private Color maskColor;

    protected override void Awake()
    {
        // The tint is applied once at Awake, so later changes to maskColor have no effect.
        maskTexture.material.color = maskColor;
    }

    public void ShowMask()
    {
        maskTexture.gameObject.SetActive(true);
    }

    public void HideMask()
    {
        maskTexture.gameObject.SetActive(false);
    }
}
