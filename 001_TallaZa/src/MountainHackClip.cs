/*
 * Sets the UIPanel's clip range z to 1780 whenever OnEvent runs, keeping the other components.
 */
using UnityEngine;

public class MountainHackClip : MonoBehaviour
{
	
    void OnEvent()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Vector4 range = panel.clipRange;
		range.z = 1780f;
		panel.clipRange = range;
	}
}
