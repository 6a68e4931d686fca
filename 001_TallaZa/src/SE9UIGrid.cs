using UnityEngine;

/// <summary>
/// UIGrid that can tell the size its cells take: columns times cellWidth by rows times
/// cellHeight, counting only active children when hideInactive is set.
/// </summary>
public class SE9UIGrid : UIGrid
{
	public Vector2 CalcSize()
	{
		int cells = 0;
		foreach (Transform child in this.transform)
		{
			if (!this.hideInactive || child.gameObject.activeSelf)
			{
				cells++;
			}
		}
		if (cells == 0)
		{
			return Vector2.zero;
		}

		int perLine = (this.maxPerLine > 0) ? Mathf.Min(cells, this.maxPerLine) : cells;
		int lines = (cells + perLine - 1) / perLine;
		if (this.arrangement == UIGrid.Arrangement.Horizontal)
		{
			return new Vector2(perLine * this.cellWidth, lines * this.cellHeight);
		}
		return new Vector2(lines * this.cellWidth, perLine * this.cellHeight);
	}
}
