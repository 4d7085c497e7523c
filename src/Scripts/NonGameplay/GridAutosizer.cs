/*
 * Sizes the cells of a GridLayoutGroup on the same object so its children fill the RectTransform.
 * It reads rows and columns from the grid's fixed constraint, applies uniform padding and spacing,
 * and computes the cell size that fits. Another script has to call UpdateGrid.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridAutosizer : MonoBehaviour
{
    public bool OnlyHorizontal;

    public bool TwoAxisSpacing;

    public float PaddingAllSides;
    public float Spacing;
    public float SpacingX;
    public float SpacingY;

    public void UpdateGrid()
    {
        GridLayoutGroup glg = GetComponent<GridLayoutGroup>();
        Vector2 size = GetComponent<RectTransform>().rect.size;

        // Without a fixed row or column constraint both counts stay 1, so one cell fills the whole
        // area.
        int columns = 1;
        int rows = 1;
        
        if (glg.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            columns = glg.constraintCount;
            // Ceiling division: 7 children in 3 columns need (7 + 2) / 3 = 3 rows.
            rows = (glg.transform.childCount + columns - 1) / columns;
        }

        if (glg.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            rows = glg.constraintCount;
            columns = (glg.transform.childCount + rows - 1) / rows;
        }

        // Padding is truncated to whole pixels here, but the unrounded value is used in the cell
        // size below.
        glg.padding = new RectOffset((int)PaddingAllSides, (int)PaddingAllSides, (int)PaddingAllSides, (int)PaddingAllSides);

        if ( !TwoAxisSpacing )
        {
            glg.spacing = new Vector2(Spacing, Spacing);
            // In single-spacing mode the per-axis fields are overwritten, so the cell formula
            // below can always read SpacingX and SpacingY.
            SpacingX = Spacing;
            SpacingY = Spacing;
        }
        else
        {
            glg.spacing = new Vector2(SpacingX, SpacingY);
        }

        if (!OnlyHorizontal)
        {
            // Example: width 300, padding 10, spacing 5, 3 columns gives (300 - 20 - 10) / 3 = 90.
            glg.cellSize = new Vector2((size.x - PaddingAllSides * 2 - SpacingX * (columns - 1)) / columns, (size.y - PaddingAllSides * 2 - SpacingY * (rows - 1)) / rows);
        }
        else
        {
            // Only the width is fitted; the existing cell height is kept.
            glg.cellSize = new Vector2((size.x - PaddingAllSides * 2 - SpacingX * (columns - 1)) / columns, glg.cellSize.y);
        }
    }
}
