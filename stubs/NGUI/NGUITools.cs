// Stand-in for NGUI's NGUITools: child creation, layers, parent lookup, activity and destroy helpers.
using System.Collections.Generic;
using UnityEngine;

static public class NGUITools
{
	/// A new empty child of parent (or a root object when parent is null), reset to the parent's space and layer.
	static public GameObject AddChild(GameObject parent)
	{
		return Attach(new GameObject(), parent);
	}

	/// An instance of prefab as a child of parent, reset to the parent's space and layer.
	static public GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Attach(Object.Instantiate(prefab) as GameObject, parent);
	}

	static GameObject Attach(GameObject go, GameObject parent)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// The children a grid or table lays out: inactive ones skipped when hideInactive, by name when sorted.
	static internal List<Transform> LaidOutChildren(Transform parent, bool hideInactive, bool sorted)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (t != null && (!hideInactive || GetActive(t.gameObject))) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	/// A new child named after T carrying a T component.
	static public T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	/// A sprite on a new child of go, using the given atlas sprite.
	static public UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddChild<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// The component T on go, added when missing.
	static public T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	/// The first enabled camera whose culling mask draws the layer.
	static public Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (Camera cam in Camera.allCameras)
			if ((cam.cullingMask & layerMask) != 0) return cam;
		return null;
	}

	/// Sets the layer of go and all its children.
	static public void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// The first T on go or one of its parents.
	static public T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		Transform t = go.transform;
		while (t != null)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
			t = t.parent;
		}
		return null;
	}

	/// Whether child lies below parent in the hierarchy.
	static public bool IsChild(Transform parent, Transform child)
	{
		if (parent == null || child == null) return false;
		while (child != null)
		{
			if (child == parent) return true;
			child = child.parent;
		}
		return false;
	}

	static public bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// Destroys obj; a game object is first taken out of its parent so that it no longer counts as a child.
	static public void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// Tells the widgets under go that their parent changed, so they look up their panel again.
	static public void MarkParentAsChanged(GameObject go)
	{
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i) widgets[i].ParentHasChanged();
	}
}
