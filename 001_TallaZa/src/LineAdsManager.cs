/*
 * Creates on first access a GameObject holding this component, keeps it across scene loads with
 * DontDestroyOnLoad, and returns it through instance.
 */
using UnityEngine;

/// <summary>
/// LINE Ads の広告オブジェクト (LASCrossPromotion のリスナー) をまとめる親。最初に使われたときに作られ、シーンが変わっても残る。
/// </summary>
public class LineAdsManager : MonoBehaviour
{
	private static LineAdsManager _instance;

	public static LineAdsManager instance
	{
		get
		{
			if (_instance == null) {
				var go = new GameObject("LineAdsManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<LineAdsManager>();
			}
			return _instance;
		}
	}
}
