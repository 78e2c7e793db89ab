/*
 * Builds and resizes a grid of prefab instances inside the container's GridLayoutGroup, sizing
 * square cells to fit the container. setGrid remembers the previous row and column counts, so
 * later calls only add or destroy the difference, while the first call creates every cell.
 * setGridV fills a VerticalLayoutGroup instead. Each instance is kept in prefabsList and told its
 * list position through SquareManager.setIndex. playSquareAnimation forwards an index and
 * animation name to whoever subscribed to onSquareAnimation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class GridManager : MonoBehaviour
{
    private readonly GridManagerNew gridManager = new GridManagerNew();
    public List<GameObject> prefabsList = new List<GameObject>();
    public GameObject prefab;

    public RectTransform container;
    public bool isEmotion;
    private int previousRow;
    private int previousCol;
    /// <summary>
    /// Stays false until the first setGrid call has created the initial cells.
    /// </summary>
    private bool hasFirstSet = false;
    private GridLayoutGroup glg;
    private VerticalLayoutGroup vlg;

    private System.Collections.Generic.List<GridManagerNew.Question> questions =
        new List<GridManagerNew.Question>();

    public event squareAnimaition onSquareAnimation;

    /// <summary>
    /// With no subscribers the event is null, and invoking it would throw a NullReferenceException.
    /// </summary>
    public void playSquareAnimation(int index, string animationName)
    {
        if (onSquareAnimation != null)
            onSquareAnimation(index, animationName);
    }

    public void setGrid(int row, int col)
    {
        glg = container.GetComponent<GridLayoutGroup>();
        // On the first call, previous counts are set to the requested ones, so the products match
        // and the equal-count branch builds every cell from zero.
        if (!hasFirstSet) {
            previousRow = row;
            previousCol = col;
        }
        
        glg.constraintCount = col;
	    // Each horizontal padding value is scaled by Global.dp2px(0.5f). The cell is the smaller
	    // of column width and row height, so squares fit both ways: a 600x400 container with no
	    // padding and 3 rows by 4 columns gives 150 and about 133.3, so the cell is 133.3.
	    float width = (container.rect.width - glg.padding.left * Global.dp2px(0.5f) - glg.padding.right * Global.dp2px(0.5f)) / col;
        float height = container.rect.height / row;
        float cellWidth = height < width ? height : width;
	    glg.cellSize = new Vector2(cellWidth, cellWidth);
        // Only grids of 4 to 16 cells get the wider spacing: 3x3 (9) gets 10, while 5x5 (25) gets
        // 5.
        if (row * col >= 4 && row * col <= 16)
        {
            glg.spacing = new Vector2(Global.dp2px(10), Global.dp2px(10));
        }
        else
        {
            glg.spacing = new Vector2(Global.dp2px(5), Global.dp2px(5));
        }
        // Emotion grids override both values, with cells at 80% of the fitted size and uneven
        // horizontal and vertical spacing.
        if (isEmotion)
        {
            glg.cellSize = new Vector2(cellWidth, cellWidth) * 0.8f;
            glg.spacing = new Vector2(Global.dp2px(10), Global.dp2px(5));
        }
        // Only the cell count matters, so going from 2x6 to 3x4 keeps the same 12 instances and
        // changes only the layout.
        if (row * col == previousRow * previousCol)
        {
            if(!hasFirstSet)
            {
                hasFirstSet = true;
                for (int i = 0; i < row * col; i++)
                {
                    GameObject o = Instantiate(prefab);
                    o.transform.SetParent(glg.transform, false);
                    prefabsList.Add(o);
                    prefabsList[i].GetComponent<SquareManager>().setIndex(i);
                }   
            }
        }
        else if (row * col > previousRow * previousCol)
        {
            // New instances are appended from the old count, so index i matches list position only
            // while prefabsList holds exactly previousRow*previousCol items.
            for (int i = previousRow * previousCol; i < row * col; i++)
            {
                GameObject o = Instantiate(prefab);
                o.transform.SetParent(glg.transform, false);
                prefabsList.Add(o);
                prefabsList[i].GetComponent<SquareManager>().setIndex(i);
            }
        }
        else
        {
            // Shrinking removes the squares past the new count and keeps the rest.
            for (int i = prefabsList.Count - 1; i >= row * col; i--)
            {
                Destroy(prefabsList[i]);
                prefabsList.RemoveAt(i);
            }
        }

        // Stored so the next call compares its count against this one.
        previousRow = row;
        previousCol = col;
    }

    /// <summary>
    /// Card grids: cells of the given width and height instead of squares.
    /// </summary>
    public void setGrid(int row, int col, bool fixedSize, float width, float height)
    {
        // The fixed size is applied after the base layout, so it replaces the fitted square size
        // while spacing and instance count still come from setGrid.
        setGrid(row, col);
        if (fixedSize)
            glg.cellSize = new Vector2(width, height);
    }

    public void setGridV(int row)
    {
        // Appends row new items without removing existing ones or touching the GridLayoutGroup.
        vlg = container.GetComponent<VerticalLayoutGroup>();
        vlg.spacing = Global.dp2px(10);

        for (int i = 0; i < row; i++)
        {
            GameObject o = Instantiate(prefab);
            o.transform.SetParent(vlg.transform, false);
            prefabsList.Add(o);
            prefabsList[i].GetComponent<SquareManager>().setIndex(i);
        }
    }

    /// <summary>
    /// Signature that onSquareAnimation handlers must match.
    /// </summary>
    public delegate void squareAnimaition(int index, string animationName);
}
