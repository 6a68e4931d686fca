/*
 * Fills the attached popup list from the Localization singleton at start and registers itself as
 * the list's receiver. The language the list then reports as picked is written back to
 * Localization.instance.currentLanguage.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a UIPopupList will turn it into a localization language selection.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();
		UpdateList();

		mList.eventReceiver = gameObject;
		mList.functionName = "OnLanguageSelection";
	}

	void UpdateList ()
	{
		if (Localization.instance != null && Localization.instance.languages != null)
		{
			// Only the name of the single languages asset is added, so the list holds at most one
			// item.
			mList.items.Clear();

			TextAsset ta = Localization.instance.languages;
			if (ta != null) mList.items.Add(ta.name);
			mList.selection = Localization.instance.currentLanguage;
		}
	}

	void OnLanguageSelection (string language)
	{
		if (Localization.instance != null)
			Localization.instance.currentLanguage = language;
	}
}
