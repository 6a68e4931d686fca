/*
 * Turns UI input on this object into a SendMessage call. The hover, press, click and double-click
 * handlers each check the chosen trigger and call Send. Send activates the target and messages it
 * or each of its children. It then optionally grants one item and sets this object's active state
 * from keepActive.
 */
using UnityEngine;


/// <summary>
/// エディットモードで簡単にSendメッセージして
/// </summary>
public class IconButtonMessage : MonoBehaviour
{
	/// <summary>
	/// 呼びたいメソッドを提供するゲームオブジェクト
	/// </summary>
	public GameObject target = null;
	/// <summary>
	/// 呼び出すファンクション名
	/// </summary>
	public string functionName = null;
	/// <summary>
	/// 発火するタイミング
	/// </summary>
	public Trigger trigger = Trigger.OnClick;
	/// <summary>
	/// 子要素も含むか？
	/// </summary>
	public bool includeChildren = false;
	/// <summary>
	/// 処理が呼ばれるときにアイテムもstoreするか
	/// </summary>
	public bool storeItem = false;
	/// <summary>
	/// storeItem が true のとき、populateするアイテムのtype
	/// </summary>
	public items_id item;
	/// <summary>
	/// コールファンクション後Activeにしておくかどうか
	/// </summary>
	public bool keepActive = true;
	
	/// <summary>
	/// mStarted lets OnEnable skip the hover recheck before Start has run, and mHighlighted keeps
	/// the last hover state seen while enabled.
	/// </summary>
	bool mStarted = false;
	bool mHighlighted = false;
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}
	
	void Start () { mStarted = true; }
	
	void OnEnable ()
	{
		// Hover is checked again on re-enable, so an OnMouseOut trigger can still fire if the
		// pointer left while the object was disabled.
		if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
	}
	
	void OnHover (bool isOver)
	{
		if (enabled)
		{
			if (isOver && trigger == Trigger.OnMouseOver ||
			    !isOver && trigger == Trigger.OnMouseOut)
			{
				Send();
			}
			mHighlighted = isOver;
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (isPressed && trigger == Trigger.OnPress ||
			    !isPressed && trigger == Trigger.OnRelease) Send();
		}
	}
	
	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}
	
	void OnDoubleClick ()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}
	
	void Send ()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		
		// An unset target falls back to this object and is stored there, so later sends reuse it.
		if (target == null)
			target = gameObject;
		
		if (target.activeSelf == false)
		{
			SE9Logger.LogDebug("Did activate gameObject from IconButton");
			target.SetActive(true);
		}
		
		if (includeChildren)
		{
			// GetComponentsInChildren includes the target itself and by default skips inactive
			// children. Each one receives the message with this button's object as the argument.
			Transform[] transforms = target.GetComponentsInChildren<Transform>();
			for (int i = 0, imax = transforms.Length; i < imax; ++i)
			{
				Transform t = transforms[i];
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		if (storeItem) StoreItem();
		// With keepActive false, the button hides itself after every send.
		gameObject.SetActive(keepActive);
	}
	
	private void StoreItem()
	{
		LSGameManager.GameContext.Street.PlayerItems.IncrementItem((int)item, 1);
	}
}
