/*
 * Plays the required sound effect source when a UI callback matches the chosen trigger, so one
 * component reacts to just one kind of event.
 */
using UnityEngine;

[RequireComponent(typeof(LSSoundEffectSourceBase))]
public class LSButtonSoundEffect : MonoBehaviour
{
	public enum Trigger {
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}

	public Trigger trigger;

	LSSoundEffectSourceBase seSource;

	void Awake ()
	{
		seSource = GetComponent<LSSoundEffectSourceBase>();
	}

	void OnHover (bool isOver)
	{
		if (enabled) {
			// Hover true matches OnMouseOver and hover false matches OnMouseOut. OnPress below
			// splits press and release the same way.
			if ((isOver && trigger == Trigger.OnMouseOver) || 
			    (!isOver && trigger == Trigger.OnMouseOut)) {
				seSource.Play();
			}
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (enabled) {
			if ((isPressed && trigger == Trigger.OnPress) || 
			    (!isPressed && trigger == Trigger.OnRelease)) {
				seSource.Play();
			}
		}
	}
	
	void OnClick ()
	{
		if (enabled) {
			if (trigger == Trigger.OnClick) {
				seSource.Play();
			}
		}
	}
}
