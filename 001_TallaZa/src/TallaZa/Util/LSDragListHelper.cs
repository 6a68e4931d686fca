using UnityEngine;

namespace TallaZa.Util
{
    /// <summary>
    /// Fitting a dragged list to the area its panel shows.
    /// </summary>
    public static class LSDragListHelper
    {
        /// <summary>
        /// Moves the panel's UIAnchor to the middle of the area between topLeft and bottomRight, so
        /// the list is dragged around the centre of the area it shows.
        /// </summary>
        public static void SnapAnchorToTargetCenter(UIPanel panel, Transform topLeft, Transform bottomRight)
        {
            if (panel == null || topLeft == null || bottomRight == null)
            {
                return;
            }
            var anchor = panel.GetComponentInChildren<UIAnchor>();
            if (anchor == null)
            {
                return;
            }
            var center = (topLeft.position + bottomRight.position) / 2f;
            center.z = anchor.transform.position.z;
            anchor.transform.position = center;
        }
    }
}
