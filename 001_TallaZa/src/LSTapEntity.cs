using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Class to store the properties of an entity
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class LSTapEntity : MonoBehaviour 
{
	/// <summary>
	/// The icons are shared by all entities. The first Start fills them, and any entity's OnDestroy
	/// clears them, so the next Start or icon request rebuilds the list.
	/// </summary>
	protected static LSIcon[] icons;
	public int tapCounterLimit = 1;
	public IconType targetIcon;
	public Vector3 anchor;
	protected int storedTapCounter;
	protected SsSprite ssSprite;
	
	protected virtual void Start()
	{
		if (icons == null) 
		{
			icons = GetIconsInScene();
		}
		
		ssSprite = GetComponent<SsSprite>();
		
		// Keeps the inspector value so subclasses can reset the counter after it has been used up.
		storedTapCounter = tapCounterLimit;
	}
	
	protected virtual void OnDestroy()
	{
		icons = null;
	}
	
	private LSIcon[] GetIconsInScene()
	{
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Icon");
		if (objects.Length > 0)
		{
			List<LSIcon> iconList = new List<LSIcon>();
			foreach (GameObject iconObj in objects)
			{
				LSIcon logic = iconObj.GetComponent<LSIcon>();
				if (logic != null)
				{
					iconList.Add(logic);
				}
			}
			
			return iconList.ToArray();
		}
		// Returns null, not an empty array, when no object is tagged Icon.
		return null;
	}
	
	protected void ShowIcon()
	{
		if (icons == null)
		{
			icons = GetIconsInScene();
		}
		foreach (LSIcon icon in icons)
		{
			// Only the first free icon of the matching type is used, and it is marked busy. If
			// none is free, nothing is shown.
			if (icon.IsAvailable && icon.CompareIcon(targetIcon))
			{
				icon.IsAvailable = false;
				icon.SendMessageUpwards("ProcessFromPosition", transform.localPosition, SendMessageOptions.DontRequireReceiver);
				
				break;
			}
		}
	}
	
	protected void ShowIconAtPosition(Vector3 position)
	{
		if (icons == null)
		{
			icons = GetIconsInScene();
		}
		foreach (LSIcon icon in icons)
		{
			if (icon.IsAvailable && icon.CompareIcon(targetIcon))
			{
				icon.IsAvailable = false;
				icon.SendMessageUpwards("ProcessFromPosition", position, SendMessageOptions.DontRequireReceiver);
				
				break;
			}
		}
	}
	
	protected virtual void OnTapDetected(TapGesture gesture)
	{
		
	}
	
	private void OnDrawGizmos() {
		Gizmos.color = Color.magenta;
		Vector3 location = transform.position + anchor;
		Gizmos.DrawSphere(location, 0.02f);
	}
}
