// Stand-in for NGUI's NGUIMath: UV/pixel rect conversion, spring interpolation and widget bounds.
using UnityEngine;

static public class NGUIMath
{
	/// Converts a rect in texture coordinates (0..1, origin bottom-left) into pixels (origin top-left).
	static public Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		Rect final = rect;
		if (round)
		{
			final.xMin = Mathf.RoundToInt(rect.xMin * width);
			final.xMax = Mathf.RoundToInt(rect.xMax * width);
			final.yMin = Mathf.RoundToInt((1f - rect.yMax) * height);
			final.yMax = Mathf.RoundToInt((1f - rect.yMin) * height);
		}
		else
		{
			final.xMin = rect.xMin * width;
			final.xMax = rect.xMax * width;
			final.yMin = (1f - rect.yMax) * height;
			final.yMax = (1f - rect.yMin) * height;
		}
		return final;
	}

	/// Converts a rect in pixels (origin top-left) into texture coordinates (origin bottom-left).
	static public Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		Rect final = rect;
		if (width != 0f && height != 0f)
		{
			final.xMin = rect.xMin / width;
			final.xMax = rect.xMax / width;
			final.yMin = 1f - rect.yMax / height;
			final.yMax = 1f - rect.yMin / height;
		}
		return final;
	}

	/// Frame-rate independent spring: moves from towards to by a fraction that depends on strength and time.
	static public Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerpFactor(strength, deltaTime));
	}

	static float SpringLerpFactor(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float d = 0.001f * strength;
		float f = 0f;
		for (int i = 0; i < ms; ++i) f = Mathf.Lerp(f, 1f, d);
		return f;
	}

	/// Offset that moves the rect min..max back inside the area (a rect larger than the area keeps its near edge on it).
	static public Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		return new Vector2(ConstrainAxis(minRect.x, maxRect.x, minArea.x, maxArea.x), ConstrainAxis(minRect.y, maxRect.y, minArea.y, maxArea.y));
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min > areaMax - areaMin)
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
			return 0f;
		}
		if (min < areaMin) return areaMin - min;
		if (max > areaMax) return areaMax - max;
		return 0f;
	}

	/// The four corners of a widget in world space.
	static Vector3[] WorldCorners(UIWidget w)
	{
		Vector2 size = w.relativeSize;
		Vector2 offset = w.pivotOffset;
		float x = (offset.x + 0.5f) * size.x;
		float y = (offset.y - 0.5f) * size.y;
		size *= 0.5f;
		Transform t = w.cachedTransform;
		return new Vector3[]
		{
			t.TransformPoint(new Vector3(x - size.x, y - size.y, 0f)),
			t.TransformPoint(new Vector3(x - size.x, y + size.y, 0f)),
			t.TransformPoint(new Vector3(x + size.x, y + size.y, 0f)),
			t.TransformPoint(new Vector3(x + size.x, y - size.y, 0f)),
		};
	}

	/// World-space bounds of every widget under trans (empty bounds at trans when there is none).
	static public Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 v in WorldCorners(w))
			{
				vMin = Vector3.Min(v, vMin);
				vMax = Vector3.Max(v, vMax);
			}
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	/// Bounds of the widgets under trans, in trans's local space.
	static public Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// Bounds of the widgets under child, in root's local space.
	static public Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 world in WorldCorners(w))
			{
				Vector3 v = root.InverseTransformPoint(world);
				vMin = Vector3.Min(v, vMin);
				vMax = Vector3.Max(v, vMax);
			}
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}
}
