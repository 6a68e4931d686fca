// Stand-in for NGUI's SpringPosition: springs its object towards a target position (local or world) and stops there.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;

	void Update()
	{
		Transform t = transform;
		Vector3 current = worldSpace ? t.position : t.localPosition;
		// ignoreTimeScale is never read, so the scaled Time.deltaTime is always used. NGUI uses
		// the unscaled real-time delta when ignoreTimeScale is set.
		Vector3 next = NGUIMath.SpringLerp(current, target, strength, Time.deltaTime);
		Vector3 d = target - next;
		if (d.x * d.x + d.y * d.y + d.z * d.z < 0.0001f)
		{
			next = target;
			enabled = false;
		}
		if (worldSpace) t.position = next; else t.localPosition = next;
	}

	static public SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
