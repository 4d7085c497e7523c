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
        Vector2 siz = GetComponent<RectTransform>().rect.size;

        int xc = 1;
        int yc = 1;
        
        if (glg.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            xc = glg.constraintCount;
            yc = (glg.transform.childCount + xc - 1) / xc;
        }

        if (glg.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            yc = glg.constraintCount;
            xc = (glg.transform.childCount + yc - 1) / yc;
        }

        glg.padding = new RectOffset((int)PaddingAllSides, (int)PaddingAllSides, (int)PaddingAllSides, (int)PaddingAllSides);

        if ( !TwoAxisSpacing )
        {
            glg.spacing = new Vector2(Spacing, Spacing);
            SpacingX = Spacing;
            SpacingY = Spacing;
        }
        else
        {
            glg.spacing = new Vector2(SpacingX, SpacingY);
        }

        if (!OnlyHorizontal)
        {
            glg.cellSize = new Vector2((siz.x - PaddingAllSides * 2 - SpacingX * (xc - 1)) / xc, (siz.y - PaddingAllSides * 2 - SpacingY * (yc - 1)) / yc);
        }
        else
        {
            glg.cellSize = new Vector2((siz.x - PaddingAllSides * 2 - SpacingX * (xc - 1)) / xc, glg.cellSize.y);
        }
    }
}
