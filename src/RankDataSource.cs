/*
 * Feeds the chapter list's TableView with one RankCell per chapter of the active campaign plus a
 * single footer row. Rank cells are spawned from and returned to the TableCells pool. Each spawned
 * cell is named after its row, so the pack-complete, chapter-unlock and tick-target lookups can
 * find it with GameObject.Find. Init must run before any rows appear, because without data the
 * table reports zero rows. Tapping a pack opens its level list and registers this object as the
 * target for pack-completion animations.
 */
using System.Collections;
using Fenlera;
using Tacticsoft;
using UnityEngine;
using PathologicalGames;

public class RankDataSource : MonoBehaviour, ITableViewDataSource, IPackCompletedTarget
{
    [SerializeField]
    private TableView tableView;

    [SerializeField]
    private RankCell rankCellPrefab;

    [SerializeField]
    private PackCell packCellPrefab;

    [SerializeField]
    private GameObject footerCellPrefab;

    [SerializeField]
    private LevelDataSource levelDataSource;

    private ViewController viewController;

    /// <summary>
    /// The footer is created once in Start and returned for the last row every time; Recycle never
    /// pools it.
    /// </summary>
    private TableViewCell listFooterCell;

    private DataContainer data;

    /// <summary>
    /// While this flag is set, OnWillShow skips reloading and RankCell ignores pack taps;
    /// EnableTableView clears it.
    /// </summary>
    public bool reloadAfterAnimation;
    /// <summary>
    /// This holds the pack opened most recently; GetTickTransform reads its chapter.
    /// </summary>
    private Pack openedPack;

    private void Start()
    {
        viewController = GetComponent<ViewController>();
        tableView.dataSource = this;

        viewController.OnWillShow += OnWillShow;

        // Create the list footer cell from prefab.
        var footer = Object.Instantiate(footerCellPrefab);
        listFooterCell = footer.GetComponent(typeof(TableViewCell)) as TableViewCell;
    }

    public DataContainer GetData()
    {
        return data;
    }

    public void Init()
    {
        data = Singleton<DataHolder>.Instance.ActiveCampaign;
        // The table reloads each time the level manager reports a loaded level set.
        data.GetLevelManager().RegisterOnLevelsetLoadedListener(DidLoadLevelSet);
        tableView.ReloadData();
    }

    private void DidLoadLevelSet()
    {
        Debug.Log("+ + + DidLoadLevelSet datasource");
        tableView.ReloadData();
    }

    public bool IsActiveView()
    {
        return Singleton<NavigationManager>.Instance.IsActiveView(viewController);
    }

    private void OnWillShow()
    {
        if (reloadAfterAnimation)
            return;

        // Returning to a view already in the stack keeps its scroll. A fresh show scrolls to the
        // current rank's chapter before it reloads.
        if (Singleton<NavigationManager>.Instance.HasViewControllerInStack(viewController))
        {
            // Only reload the table data. We don't want to reset the scroll position.
            tableView.ReloadData();
        }
        else
        {
            SetScrollPositionToChapter(data.GetProgressManager().CurrentRank);
            tableView.ReloadData();
        }
    }

    public void ReloadAfterAnimationDone()
    {
        // This only clears the reload block one second later; it does not reload the table itself.
        StartCoroutine(EnableTableView(1f));
    }

    public IEnumerator EnableTableView(float delay)
    {
        yield return new WaitForSeconds(delay);
        reloadAfterAnimation = false;
    }

    // Called by TableView to determine how many rows it will be displaying.This will include the list header and footer cells, if they are shown.
    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        if (data == null)
            return 0;

        // One extra cell at the end for displaying the footer.
        int numExtraCells = 1;
        // Five chapters give six rows, with row 5 as the footer.
        return data.GetLevelManager().ChapterCount + numExtraCells;
    }

    // Called by TableView to determine the size of each individual row.
    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        // The row equal to ChapterCount is the footer.
        if (row == data.GetLevelManager().ChapterCount)
        {
            return (listFooterCell.transform as RectTransform).sizeDelta.y;
        }
        else
        {
            var numPackCells = data.GetLevelManager().GetChapter(row).PackCount;
            // Height is the rank prefab height plus one pack-cell height per pack: 150 plus three
            // packs of 100 gives 450.
            return (rankCellPrefab.transform as RectTransform).sizeDelta.y + (packCellPrefab.transform as RectTransform).sizeDelta.y * numPackCells;
        }        
    }

    // Called by TableView to get a cell to display for the given row. 
    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        if (row == data.GetLevelManager().ChapterCount)
        {
            listFooterCell.gameObject.SetActive(true);
            return listFooterCell;
        }

        var cellTransform = PoolManager.Pools["TableCells"].Spawn(rankCellPrefab.transform);
        RankCell rankCell = cellTransform.GetComponent<RankCell>();

        // The animation methods below search for this name.
        rankCell.name = "RankCell" + row;

        rankCell.Init(this, packCellPrefab, row);
        return rankCell;
    }

    public void Recycle(TableViewCell cell)
    {
        if (cell == listFooterCell)
        {
            return;
        }
        RankCell rankCell = cell as RankCell;
        // Renaming stops GameObject.Find from returning a pooled cell for its old row.
        rankCell.name = "rankCell_Recycled";
        // Pack cells are deactivated before the rank cell goes back to the pool.
        rankCell.RecyclePackCells();
        PoolManager.Pools["TableCells"].Despawn(cell.transform);
    }

	public void PopToRankList()
	{
		Singleton<NavigationManager>.Instance.PopToViewController(viewController);
	}

    public void SetScrollPositionToChapter(int chapterIndex)
    {
        if (chapterIndex < data.GetLevelManager().ChapterCount)
        {
            // An out-of-range index, including the footer's, leaves the scroll where it is.
            tableView.scrollY = tableView.GetScrollYForRow(chapterIndex, true);
        }
    }

    public void AnimatePackComplete(int chapterIndex, int packId)
    {
        // Nothing happens when the chapter's row is not currently spawned.
        GameObject cellObject = GameObject.Find("RankCell" + chapterIndex);
        if (cellObject != null)
        {
            RankCell rankCell = cellObject.GetComponent<RankCell>();
            rankCell.AnimatePackComplete(packId);
        }
    }

    /// <summary>The completed pack's icon flies to its chapter's row, as the campaign's flies to its counter.</summary>
    public Transform GetTickTransform()
    {
        GameObject cellObject = GameObject.Find("RankCell" + openedPack.chapterId);
        // This falls back to this object's transform when the opened pack's row is not spawned.
        return cellObject != null ? cellObject.transform : transform;
    }

    public void AnimateChapterUnlock(int chapterIndex)
    {
        GameObject cellObject = GameObject.Find("RankCell" + chapterIndex);
        if (cellObject != null)
        {
            RankCell rankCell = cellObject.GetComponent<RankCell>();
            rankCell.AnimateChapterUnlock();
        }
    }


    public void OpenLevelList(Pack pack)
    {
        openedPack = pack;
        // This object is registered before the level list is pushed, so a completed pack animates
        // back on this list.
        PackCompletedController.SetPackCompletedTarget(this);
        levelDataSource.Init(pack);
        var vc = levelDataSource.GetComponent<Syreza.WBViewController>();
        Singleton<NavigationManager>.Instance.Push(vc);
    }
}
