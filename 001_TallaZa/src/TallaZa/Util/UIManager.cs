using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TallaZa.Util
{
    /// <summary>
    /// Keeps the open panel canvases (LSHSPCanvasManager) in display order, front first, so a
    /// panel can be put in front of another one (MoveBefore).
    /// </summary>
    public class UIManager : SE9Singleton<UIManager>
    {
        /// <summary>The open canvases, front first; a canvas's panel type comes from its object's name.</summary>
        public class CanvasList
        {
            private readonly List<LSHSPCanvasManager> canvases = new List<LSHSPCanvasManager>();

            public void Add(LSHSPCanvasManager canvas)
            {
                if (!this.canvases.Contains(canvas))
                {
                    this.canvases.Insert(0, canvas);
                }
            }

            public void Remove(LSHSPCanvasManager canvas)
            {
                this.canvases.Remove(canvas);
            }

            public LSHSPCanvasManager[] ToArray()
            {
                this.canvases.RemoveAll(c => c == null);
                return this.canvases.ToArray();
            }

            /// <summary>
            /// Puts the canvas of the moving panel type just in front of the canvas of the target
            /// type; nothing changes when either is not open.
            /// </summary>
            public void MoveBefore(PanelType moving, PanelType target)
            {
                var canvases = this.ToArray();
                var movingCanvas = canvases.FirstOrDefault(c => LSPanelHelper.GetPanelType(c.name) == moving);
                var targetCanvas = canvases.FirstOrDefault(c => LSPanelHelper.GetPanelType(c.name) == target);
                if (movingCanvas == null || targetCanvas == null || movingCanvas == targetCanvas)
                {
                    return;
                }
                this.canvases.Remove(movingCanvas);
                this.canvases.Insert(this.canvases.IndexOf(targetCanvas), movingCanvas);
            }
        }

        public readonly CanvasList uiCanvasList = new CanvasList();

        /// <summary>The part that controls the canvases: the manager itself.</summary>
        public UIManager controller
        {
            get { return this; }
        }
    }
}
