/*
 * Lays out the child transforms of this object as a grid whose cells are sized from each child's
 * widget bounds. Cells run in rows of `columns`, or in one row when columns is zero or less, and
 * grow down or up, placed by the chosen pivots. Reposition rebuilds the cached child list, runs
 * RepositionVariableSize, then refreshes an enclosing draggable panel or constrains to the panel,
 * and fires onReposition. Before Start, Reposition only sets repositionNow, and LateUpdate acts on
 * that flag. With autoReposition, a change to the found panel in the last frame also triggers a
 * layout.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SE9UITable : MonoBehaviour
{
    public enum Direction
    {
        Down,
        Up,
    }

    public enum VerticalPivot : int
    {
        Top,
        Middle,
        Bottom
    }

    public enum HorizontalPivot : int
    {
        Left,
        Center,
        Right
    }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public HorizontalPivot horizontalPivot = HorizontalPivot.Left;
    public VerticalPivot verticalPivot = VerticalPivot.Top;
    public Vector2 padding = Vector2.zero;
    public bool sorted = false;
    public bool hideInactive = true;
    public bool repositionNow = false;
    public bool keepWithinPanel = false;
    public OnReposition onReposition;
    public bool autoReposition;

    private UIPanel mPanel;
    private UIDraggablePanel mDrag;
    private bool mStarted = false;
    private List<Transform> mChildren = new List<Transform>();

    public delegate void OnReposition();

    /// <summary>
    /// Culture-sensitive comparison used when sorted is set; List.Sort is unstable, so children
    /// with equal names have no fixed order.
    /// </summary>
    public static int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name);
    }

    public List<Transform> children
    {
        get
        {
            // The list is rebuilt only when empty, so callers needing fresh children must clear
            // mChildren first, as Reposition does; when no child qualifies, every read rescans.
            if (this.mChildren.Count == 0)
            {
                Transform myTrans = this.transform;
                this.mChildren.Clear();

                for (int i = 0; i < myTrans.childCount; ++i)
                {
                    Transform trans = myTrans.GetChild(i);
                    if (trans && trans.gameObject)
                    {
                        // With hideInactive set, inactive children are skipped and take no cell.
                        if (!hideInactive || NGUITools.GetActive(trans.gameObject))
                        {
                            this.mChildren.Add(trans);
                        }
                    }
                }

                if (this.sorted)
                {
                    this.mChildren.Sort(SortByName);
                }
            }
            return this.mChildren;
        }
    }

    private void RepositionVariableSize(List<Transform> children)
    {
        float actualX = 0f;
        float actualY = 0f;
        // Example: 5 children with columns 2 gives 5/2+1 = 3 rows of 2 cells; with columns <= 0
        // all children share one row.
        int rows = columns <= 0 ? 1 : (children.Count / columns) + 1;
        int columnLenght = columns <= 0 ? children.Count : columns;

        var bounds = new Bounds[rows, columnLenght];
        var boundsForColumns = new Bounds[columnLenght];
        var boundsForRows = new Bounds[rows];

        var gridSize = new Vector2();

        int columnCount = 0;
        int rowCount = 0;

        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            var t = children[i];

            // Bounds are relative to the child and then scaled by its local scale, so a child at
            // scale 2 claims twice its widget size.
            var b = NGUIMath.CalculateRelativeWidgetBounds(t);
            var childScale = t.localScale;
            b.min = Vector3.Scale(b.min, childScale);
            b.max = Vector3.Scale(b.max, childScale);

            // First pass: store each cell's bounds and grow its column's and row's bounds to
            // enclose it.
            bounds[rowCount, columnCount] = b;
            boundsForColumns[columnCount].Encapsulate(b);
            boundsForRows[rowCount].Encapsulate(b);

            // Wraps after `columns` cells; with columns <= 0 this never wraps.
            if (++columnCount >= columns && columns > 0)
            {
                columnCount = 0;
                rowCount++;
            }
        }

        // Grid size sums column widths and row heights without padding and only feeds the pivot
        // offsets below.
        for (int c = 0; c < columnLenght; c++)
        {
            gridSize.x += boundsForColumns[c].size.x;
        }
        for (int r = 0; r < rows; r++)
        {
            gridSize.y += boundsForRows[r].size.y;
        }

        columnCount = 0;
        rowCount = 0;
        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            var t = children[i];
            var b = bounds[rowCount, columnCount];
            var bColumn = boundsForColumns[columnCount];
            var bRow = boundsForRows[rowCount];
            var pos = t.localPosition;
            // These two lines reduce to actualX + padding.x - bColumn.min.x, so the column's left
            // edge lands at actualX plus padding and each child keeps its own offset within its
            // column.
            pos.x = actualX + b.extents.x - b.center.x;
            pos.x += (b.min.x - bColumn.min.x + padding.x);
            // Left leaves x unchanged; Center and Right shift the whole grid left by half or all
            // of its width.
            switch (this.horizontalPivot)
            {
                case HorizontalPivot.Center:
                    pos.x -= gridSize.x / 2f;
                    break;
                case HorizontalPivot.Right:
                    pos.x -= gridSize.x;
                    break;
            }
            if (this.direction == Direction.Down)
            {
                // Puts the child's top at -actualY, then lowers it by the top padding and by half
                // the gap to its row's height, centring it in the row. Example: a 60-high child in
                // a 100-high row moves down 20.
                pos.y = -actualY - b.extents.y - b.center.y;
                pos.y += ((b.max.y - b.min.y) - (bRow.max.y - bRow.min.y)) * 0.5f - this.padding.y;
                // Top leaves the grid hanging below the origin; Middle and Bottom raise it by half
                // or all of its height.
                switch (this.verticalPivot)
                {
                    case VerticalPivot.Middle:
                        pos.y += gridSize.y / 2f;
                        break;
                    case VerticalPivot.Bottom:
                        pos.y += gridSize.y;
                        break;
                }
            }
            else
            {
                // Mirrors the Down case: the child's bottom sits at actualY, then it is raised by
                // the padding and by half the gap to its row's height.
                pos.y = actualY + b.extents.y - b.center.y;
                pos.y -= ((b.max.y - b.min.y) - (bRow.max.y - bRow.min.y)) * 0.5f - this.padding.y;
                // Bottom leaves the grid above the origin; Top and Middle lower it by all or half
                // of its height.
                switch (this.verticalPivot)
                {
                    case VerticalPivot.Top:
                        pos.y -= gridSize.y;
                        break;
                    case VerticalPivot.Middle:
                        pos.y -= gridSize.y / 2f;
                        break;
                }
            }

            // Advances by the column's width plus padding on both sides, so neighbouring columns
            // are 2 * padding.x apart.
            actualX += bColumn.max.x - bColumn.min.x + padding.x * 2f;
            t.localPosition = pos;

            if (++columnCount >= columns && columns > 0)
            {
                columnCount = 0;
                rowCount++;
                actualX = 0f;
                // The next row starts one row height plus double padding further along the growth
                // direction.
                actualY += bRow.size.y + padding.y * 2f;
            }
        }
    }

    public void Reposition()
    {
        if (this.mStarted)
        {
            Transform myTrans = this.transform;
            // Clearing forces the children getter to rescan, so added, removed or reactivated
            // children are picked up.
            this.mChildren.Clear();
            List<Transform> ch = this.children;

            if (ch.Count > 0)
            {
                RepositionVariableSize(ch);
            }

            // A draggable panel takes precedence: its scrollbars and bounds are refreshed, and
            // keepWithinPanel is not applied.
            if (this.mDrag != null)
            {
                this.mDrag.UpdateScrollbars(true);
                this.mDrag.RestrictWithinBounds(true);
            }
            else if (this.keepWithinPanel && this.mPanel != null)
            {
                this.mPanel.ConstrainTargetToBounds(myTrans, true);
            }

            if (this.onReposition != null)
            {
                this.onReposition();
            }
        }
        else
        {
            // Before Start the request is only recorded. Start then lays out once itself, and
            // LateUpdate runs Reposition again because of this flag.
            this.repositionNow = true;
        }
    }

    void Start()
    {
        this.mStarted = true;

        // Both panels are looked up only when one of these options needs them; with both options
        // off, nothing is refreshed or constrained.
        if (this.keepWithinPanel || this.autoReposition)
        {
            this.mPanel = NGUITools.FindInParents<UIPanel>(this.gameObject);
            this.mDrag = NGUITools.FindInParents<UIDraggablePanel>(this.gameObject);
        }

        Reposition();
    }

    void LateUpdate()
    {
        if (this.autoReposition)
        {
            // A panel change seen here causes a layout in this LateUpdate; without a found panel
            // nothing triggers.
            if (this.mPanel != null && this.mPanel.changedLastFrame)
            {
                this.repositionNow = true;
            }
        }

        if (this.repositionNow)
        {
            // Cleared before the call so each request produces one layout.
            this.repositionNow = false;
            Reposition();
        }
    }
}
