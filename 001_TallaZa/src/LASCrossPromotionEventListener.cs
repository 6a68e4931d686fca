/*
 * Links one GameObject to one LASCrossPromotion; Clean drops that link and destroys the GameObject
 * carrying this listener.
 */
using UnityEngine;

/// <summary>
/// LASCrossPromotion ごとに作られるオブジェクト。名前が広告の識別子になり、広告を片付けるとオブジェクトも消える。
/// </summary>
public class LASCrossPromotionEventListener : MonoBehaviour
{
	private LASCrossPromotion owner;

	/// <summary>このオブジェクトが受け持つ広告</summary>
	public void SetupOwner(LASCrossPromotion owner)
	{
		this.owner = owner;
	}

	/// <summary>広告を手放し、このオブジェクトを消す。</summary>
	public void Clean()
	{
		owner = null;
		Destroy(gameObject);
	}
}
