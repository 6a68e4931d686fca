/*
 * Rect helpers: an intersection extension method and the sentinel rect it returns when two rects
 * do not overlap.
 */
using UnityEngine;

public static class SE9UnityMath {

    /// <summary>
    /// An infinite position with a negative-infinite size marks a rect with no area.
    /// </summary>
    public static readonly Rect EmptyRect = new Rect {
        x = float.PositiveInfinity,
        y = float.PositiveInfinity,
        width = float.NegativeInfinity,
        height = float.NegativeInfinity,
    };

    public static Rect Intersect(this Rect r1, Rect r2) {
        var xmin = Mathf.Max(r1.xMin, r2.xMin);
        var xmax = Mathf.Min(r1.xMax, r2.xMax);
        // Edges that merely touch make xmin equal to xmax, which gives a zero-width rect rather
        // than EmptyRect.
        if (xmin > xmax) {
            return EmptyRect;
        }

        var ymin = Mathf.Max(r1.yMin, r2.yMin);
        var ymax = Mathf.Min(r1.yMax, r2.yMax);
        if (ymin > ymax) {
            return EmptyRect;
        }

        return new Rect {
            xMin = xmin,
            xMax = xmax,
            yMin = ymin,
            yMax = ymax,
        };
    }

}
