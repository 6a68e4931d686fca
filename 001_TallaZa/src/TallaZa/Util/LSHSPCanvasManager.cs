using System.Collections;
using UnityEngine;

namespace TallaZa.Util
{
    /// <summary>
    /// Marks a panel's canvas as open while its window is shown: it joins UIManager's canvas list
    /// in front on OnWindowOpen and leaves it on OnWindowClose.
    /// </summary>
    public class LSHSPCanvasManager : MonoBehaviour
    {
        public IEnumerator OnWindowOpen()
        {
            UIManager.Instance.uiCanvasList.Add(this);
            yield break;
        }

        public IEnumerator OnWindowClose()
        {
            UIManager.Instance.uiCanvasList.Remove(this);
            yield break;
        }
    }
}
