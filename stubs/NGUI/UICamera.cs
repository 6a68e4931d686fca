// Stand-in for NGUI's UICamera: marks a camera as sending UI events to the layers in its mask; finds the UI camera
// for a layer. There is no touch input here: events reach widgets as messages (e.g. SendMessage("OnClick")).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> mList = new List<UICamera>();

	/// The object under the pointer (none: there is no pointer).
	static public GameObject hoveredObject;

	public LayerMask eventReceiverMask = -1;

	void Awake() { mList.Add(this); }

	void OnDestroy() { mList.Remove(this); }

	/// The UI camera whose camera draws the layer.
	static public UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < mList.Count; ++i)
		{
			UICamera uc = mList[i];
			if (uc == null) continue;
			Camera cam = uc.GetComponent<Camera>();
			if (cam != null && (cam.cullingMask & layerMask) != 0) return uc;
		}
		return null;
	}

	static public bool IsHighlighted(GameObject go)
	{
		return hoveredObject != null && hoveredObject == go;
	}
}
