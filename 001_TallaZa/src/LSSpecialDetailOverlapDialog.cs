/*
 * Invitation bonus overlay. On show it loads a localized texture from Resources and fills the icon
 * label with a message built from the invited player's marble bonus.
 */
using System.Collections.Generic;
using UnityEngine;

using EVVEVEX;
using TallaZa.Data;

public class LSSpecialDetailOverlapDialog : SE9UIOverlap {
	private const string TEXTURE_PATH = "Texture/InvitationSpecialBonus/";
	
	public Texture texture;
	public UITexture contentImage;
	
	private LSIconLabelController mLabelController;
	
	protected override void Awake()
	{
		// The label controller is found on a child named "IconLabel", so the prefab must contain
		// that child.
		mLabelController = ((Transform)this.transform.Find("IconLabel")).GetComponent<LSIconLabelController>();
	}
	
	protected override System.Collections.IEnumerator OnShow()
	{
		contentImage.mainTexture = Resources.Load(TEXTURE_PATH + Localization.instance.Get("TextureSpecialBonus")) as Texture;
		// The localized format gets the "[MARBLE]" tag as its first argument and the marble count
		// as its second.
		SetMessage(string.Format(Localization.instance.Get("FriendInvitation_GameHajimeruto"), "[MARBLE]", LSGameManager.GameContext.BalanceSettings.MarbleOfInvited));
		
		yield return StartCoroutine(base.OnShow());
	}
	
	public void SetMessage(string pText)
	{
		mLabelController.gameObject.SetActive(true);
		mLabelController.SetValue(pText, null, null);
	}
}
