/*
 * Supplies rows to a TableView that lists one pack's levels: a shared header first, one pooled
 * LevelCell per level, and a shared footer last. Awake instantiates the header and footer once,
 * and they are switched active or inactive as the table requests or recycles them. Level cells are
 * spawned from the "TableCells" pool and returned to it. Init sets the pack and reloads the table,
 * and each time the view is about to show, the table reloads and scrolls back to the top. Clicking
 * an openable level sets it on the game controller and pushes that controller's view.
 */
using UnityEngine;
using Tacticsoft;
using UnityEngine.UI;
using Syreza;
using Fenlera;
using PathologicalGames;

public class LevelDataSource : MonoBehaviour, ITableViewDataSource 
{
	[SerializeField]
	private TableView tableView;

	[SerializeField]
	private LevelCell levelCellPrefab;

	[SerializeField]
	private GameObject headerCellPrefab;

	[SerializeField]
	private GameObject footerCellPrefab;

	[SerializeField]
	private Text categoryTitle;

	[SerializeField]
	private WB2GameController gameController;

	private LevelListHeaderCell headerCell;
	private TableViewCell footerCell;
	private Pack pack;
	private DataContainer data;
	private ViewController viewController;

	/// <summary>
	/// Row 0 is the header, and level rows start at 1.
	/// </summary>
	private static int HEADER_ROW = 0;

	void Awake()
	{
		tableView.dataSource = this;
		viewController = GetComponent<ViewController> ();

		GameObject headerGameObject = Instantiate (headerCellPrefab);
		headerCell = headerGameObject.GetComponent<LevelListHeaderCell> ();

		GameObject footerGameObject = Instantiate (footerCellPrefab);
		footerCell = footerGameObject.GetComponent<TableViewCell> ();
	}

	void Start()
	{
		// The handler is added once here and never removed.
		viewController.OnWillShow += OnWillShow;
	}

	private void OnWillShow()
	{
		tableView.ReloadData ();
		UpdateTexts ();
		tableView.scrollY = 0;
	}

	public void Init(Pack pack) 
	{
		// The campaign data is stored here and handed to every level cell, so Init must run before
		// the table builds level cells.
		data = Singleton<DataHolder>.Instance.ActiveCampaign;
		int lastAccessedLevelInPack = data.GetProgressManager().CurrentLevelInPack(pack);

		this.pack = pack;

		UpdateTexts ();

		tableView.ReloadData();

		headerCell.UpdateFields (pack);
	}

	private void UpdateTexts()
	{
		if (pack != null) 
		{
			headerCell.UpdateFields (pack);
		}
	}

	public int GetNumberOfRowsForTableView (TableView tableView) 
	{
		// With no pack the table is empty. For a 10-level pack there are 12 rows: row 0 is the
		// header, rows 1 to 10 are levels and row 11 is the footer.
		return pack == null ? 0 : pack.LevelCount + 2;
	}

	public float GetHeightForRowInTableView (TableView tableView, int row) 
	{
		if (row == HEADER_ROW) 
		{
			return (headerCell.transform as RectTransform).sizeDelta.y;
		}
		// The last row, index LevelCount + 1, is the footer.
		if (row == pack.LevelCount + 2 - 1) 
		{
			return (footerCell.transform as RectTransform).sizeDelta.y;
		}

		float height = (levelCellPrefab.transform as RectTransform).sizeDelta.y;

		// The first level row is 12 units shorter than the prefab height.
		if (row == 1) 
		{
			height -= 12f;
		}

		return height;
		
	}

	public TableViewCell GetCellForRowInTableView (TableView tableView, int row) 
	{
		if (row == HEADER_ROW) 
		{
			headerCell.gameObject.SetActive (true);
			return headerCell;
		}
		if (row == pack.LevelCount + 2 - 1) 
		{
			footerCell.gameObject.SetActive(true);
			return footerCell;
		}
		// Table row r maps to level index r - 1; for example, row 3 shows pack.levels[2].
		int levelRow = Mathf.Clamp (row - 1, 0, pack.LevelCount);
		return GetLevelCellForRow (levelRow);
	}

	private TableViewCell GetLevelCellForRow(int row)
	{
		// Requires a pool named TableCells in PoolManager; Recycle despawns level cells back into
		// it.
		Transform cellTransform = PoolManager.Pools ["TableCells"].Spawn (levelCellPrefab.transform);
		LevelCell levelCell = cellTransform.GetComponent<LevelCell> ();
		levelCell.name = "LevelCell" + row;

		Level level = pack.levels [row];
		levelCell.Init (level, row, OnClick, data);

		return levelCell;
	}

	public void Recycle(TableViewCell cell)
	{
		// This is an exact type test, so only a plain LevelCell is despawned. The header and
		// footer are kept and only hidden.
		if (cell.GetType () == typeof(LevelCell))
		{
			cell.name = "LevelCell Recycled";
			(cell as LevelCell).ClearPreviewMesh ();
			PoolManager.Pools ["TableCells"].Despawn (cell.transform);
		}
		else if (cell == footerCell) 
		{
			footerCell.gameObject.SetActive (false);
		}
		else if (cell == headerCell) 
		{
			headerCell.gameObject.SetActive (false);
		}
	}

	private void OnClick(int row)
	{
		Level level = pack.levels [row];
		ProgressManager.ProgressState state = data.GetProgressManager().GetStateForLevel(level);
		// Unlocked and completed levels always open. A locked level opens only when
		// BuildEnvironment reports a non-production build.
		if (state != ProgressManager.ProgressState.Locked || !BuildEnvironment.Get_IsProduction()) 
		{
			gameController.SetLevel (level);

			WBViewController vc = gameController.GetComponent<WBViewController> ();
			Singleton<NavigationManager>.Instance.Push (vc);
		}
	}
}
