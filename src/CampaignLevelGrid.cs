/*
 * Builds the campaign's level grid. UpdateState sizes the GridLayoutGroup for the active
 * campaign's level count, then recreates one CampaignLevelCell per level, keyed by level id. Init
 * must supply the CampaignView before this, because every new cell is initialised with it.
 * DidCompleteLevel lets the view animate a single cell after a win.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using Syreza;

public class CampaignLevelGrid : MonoBehaviour
{
    [SerializeField] private Transform levelCellContainer;
    [SerializeField] private GameObject levelCellPrefab;

    /// <summary>
    /// Maps each level id to its cell. It is created on the first AddLevelCells and cleared on each
    /// rebuild.
    /// </summary>
    private Dictionary<int, CampaignLevelCell> levelCells;

    private CampaignView campaignView;

    private RectTransform m_contentViewRect;
    private GridLayoutGroup m_contentGridLayout;



    public void Init(CampaignView campaignView)
    {
        this.campaignView = campaignView;
    }

    public void UpdateState()
    {
        LevelManager levelManager = DataHolder.Instance.ActiveCampaign.GetLevelManager();
        int levelCount = levelManager.LevelCount();

        UpdateCellSize(levelCount);
        AddLevelCells(levelCount);
    }

    public void DidCompleteLevel(int levelId)
    {
        // Ids that have no cell are ignored.
        if (levelCells.ContainsKey(levelId))
        {
            CampaignLevelCell levelCell = levelCells[levelId];
            levelCell.RunCompleteAnimation();
        }
    }

    public void RemoveAllLevelCells()
    {
        if (levelCells != null)
            levelCells.Clear();

        // Children are collected first and destroyed afterwards, so the container's child list is
        // not changed while it is being iterated.
        List<GameObject> childs = new List<GameObject>();
        foreach (Transform child in levelCellContainer.transform)
        {
            childs.Add(child.gameObject);
        }

        childs.ForEach(child => DestroyImmediate(child));
    }

    private void AddLevelCells(int count)
    {
        RemoveAllLevelCells();

        if (levelCells == null)
            levelCells = new Dictionary<int, CampaignLevelCell>();

        for (int i = 0; i < count; i++)
        {
            AddLevelCell(i);
        }
    }

    private void AddLevelCell(int levelId)
    {
        GameObject levelCellObject = Instantiate(levelCellPrefab);
        CampaignLevelCell levelCell = levelCellObject.GetComponent<CampaignLevelCell>();

        // Init runs before parenting, so the cell reads its level and paints itself while still
        // unparented. Local scale is set back to one after SetParent, because reparenting keeps
        // the world scale by default.
        levelCell.Init(levelId, campaignView);

        levelCellObject.transform.SetParent(levelCellContainer);
        levelCell.transform.localScale = Vector3.one;

        //add level cell to dict
        levelCells[levelId] = levelCell;
    }

    /// <summary>
    /// Worked example: 24 cells in a 400 x 600 area give a ratio of 1.5, so 6 rows and 4 columns.
    /// spacing_x is 16, and the cell height and width come to 81.3 and 80, so both become 80.
    /// spacing_y is then (600 - 480) / 7 = 17.1.
    /// </summary>
    private void UpdateCellSize(int cellCount)
    {
        if (m_contentViewRect == null) m_contentViewRect = levelCellContainer.GetComponent<RectTransform>();
        if (m_contentGridLayout == null) m_contentGridLayout = levelCellContainer.GetComponent<GridLayoutGroup>();

        var viewRectWidth = m_contentViewRect.rect.width - (m_contentGridLayout.padding.left + m_contentGridLayout.padding.right);
        var viewRectHeight = m_contentViewRect.rect.height - (m_contentGridLayout.padding.bottom + m_contentGridLayout.padding.top);

        float ratio = viewRectHeight / viewRectWidth;
        // The row count is chosen so that rows/columns roughly match the area's height/width: rows
        // ≈ sqrt(count × height / width).
        int rowCount = Mathf.RoundToInt(Mathf.Sqrt(cellCount * ratio));
        int columCount = Mathf.CeilToInt((float)cellCount / rowCount);

        Debug.Log("ratio = " + ratio + ", columCount = " + columCount + ", rowCount = " + rowCount);

        float spacing_x = 0.16f * viewRectWidth / columCount;

        // Each axis reserves one more gap than it has cells, which leaves spacing on both outer
        // edges. The smaller of the two sizes is used for both, so cells stay square and fit in
        // both directions.
        float cell_height = (viewRectHeight - rowCount * spacing_x - spacing_x) / rowCount;
        float cell_width = (viewRectWidth - columCount * spacing_x - spacing_x) / columCount;

        if(cell_height < cell_width)
        {
            cell_width = cell_height;
        }
        else
        {
            cell_height = cell_width;
        }

        Vector2 cell_size = new Vector2(cell_width, cell_height);

        // Leftover height is spread evenly over rowCount + 1 vertical gaps.
        float spacing_y = (viewRectHeight - rowCount * cell_size.y) / ((float)rowCount + 1);



        m_contentGridLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        m_contentGridLayout.constraintCount = columCount;
        m_contentGridLayout.cellSize = cell_size;
        m_contentGridLayout.spacing = new Vector2(spacing_x, spacing_y);
    }
}
