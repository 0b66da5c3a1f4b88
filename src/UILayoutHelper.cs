/*
 * Static helpers that set the padding, alignment and cell size of a GridLayoutGroup from a visible
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILayoutHelper
{
	/// <summary>
	/// With fewer items than fit in one row, the grid is left-aligned and padded by half the unused
	/// width of a full row, which keeps the cells centred. Otherwise it is centre-aligned and the
	/// left padding copies the right padding.
	/// </summary>
	public static void FormatGridLayout(GridLayoutGroup gridLayoutGroup, int itemCount, float visibleContentWidth)
	{
		int columns = GetMaxColumnNumber(gridLayoutGroup, visibleContentWidth);
		if (itemCount > 0 && itemCount < columns)
		{
			gridLayoutGroup.childAlignment = TextAnchor.UpperLeft;
			float spaceLeft = visibleContentWidth - (columns * gridLayoutGroup.cellSize.x + (columns - 1) * gridLayoutGroup.spacing.x);
			gridLayoutGroup.padding.left = (int)(spaceLeft / 2);
		}
		else
		{
			gridLayoutGroup.childAlignment = TextAnchor.UpperCenter;
			gridLayoutGroup.padding.left = gridLayoutGroup.padding.right;
		}
	}

	/// <summary>
	/// Example: padding 0, cell 100, spacing 10, width 250: widths 100 and 210 fit, 320 does not,
	/// so the result is 2. Returns 0 when padding plus one cell is not under the width.
	/// </summary>
	public static int GetMaxColumnNumber(GridLayoutGroup gridLayoutGroup, float visibleContentWidth)
	{
		int result = 1;
		bool found = false;
		float curWidth = gridLayoutGroup.padding.left + gridLayoutGroup.padding.right + gridLayoutGroup.cellSize.x;
		while (!found)
		{
			if (curWidth < visibleContentWidth)
			{
				result++;
				curWidth += gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x;
			}
			else
			{
				result--;
				found = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Example: gridWidth 900, padding 10 on each side, ratio 1.2 gives a cell of 280 by about
	/// 233.3.
	/// </summary>
	public static void AdjustGrid(GridLayoutGroup grid, float gridWidth, int cellsInRow, float imageAspectRatio)
	{
		float visibleCellWidth = gridWidth / 3;
		float resultWidth = visibleCellWidth -
		         (grid.padding.left + grid.padding.right);
		float resultHeight = resultWidth / imageAspectRatio;
		grid.cellSize = new Vector2(resultWidth, resultHeight);
	}
}
