/*
 * Base class for the shop tab contents. Awake finds the scene's LSShopMenuMainPanel, which
 * subclasses use to run coroutines. Show activates the object, sets IsShown and yields one frame;
 * Hide reverses this, and Destroy hides the object before destroying its GameObject.
 */
using System.Collections;
using UnityEngine;

public class LSShopMenuContentBase : MonoBehaviour
{
	[HideInInspector]
	public GameObject parentPanel;

	[HideInInspector]
	public LSShopMenuMainPanel shopMenuMainPanel;
	
	public TabDefine.TabMenuType tabType;
	
	public bool IsShown
	{
		get;
		protected set;
	}

	protected virtual void Awake()
	{
		SetShopMenuMainPanel();
	}
	
	public void SetShopMenuMainPanel()
	{
		shopMenuMainPanel = FindObjectOfType(typeof(LSShopMenuMainPanel)) as LSShopMenuMainPanel;
	}
	
	public virtual IEnumerator Show()
	{
		gameObject.SetActive(true);
		
		IsShown = true;
		
		yield return null;
	}
	
	public virtual void Hide()
	{
		gameObject.SetActive(false);
		
		IsShown = false;
	}
	
	public virtual void Destroy()
	{
		Hide();
		
		// The call takes a GameObject argument, so it resolves to the static Object.Destroy and
		// does not recurse into this method.
		Destroy(gameObject);
	}
}
