/*
 * Moves this object to the Default layer when an OnWaiting message arrives for the sitting sprite,
 * or to UICamera3D for the waiting sprite and starts playing it.
 */
using UnityEngine;

public class AliceEventAnimation : MonoBehaviour 
{
	public SpriteId id;
	SsSprite sprite;
	// Use this for initialization
	void Start () 
	{
		sprite = GetComponent<SsSprite>();
	}
	
	void OnWaiting () 
	{
		switch(id)
		{
			case SpriteId.AliceSit:
				gameObject.layer = LayerMask.NameToLayer("Default");
				break;
			case SpriteId.AliceWait:
				gameObject.layer = LayerMask.NameToLayer("UICamera3D");
				sprite.Play();
				break;
		}
	}
	
	public enum SpriteId
	{
		AliceSit = 0,
		AliceWait = 1
	}
}
