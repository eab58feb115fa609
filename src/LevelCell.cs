/*
 * Shows one row of a level list: a localized "level N" label, a board preview and a solved icon,
 * styled by the level's progress state. Awake caches the Button, and Init must run after it. Init
 * rebinds the click handler on every call, so a reused cell reports only the row it was last
 * given. Disabling the cell clears its preview mesh.
 */
using UnityEngine;
using Tacticsoft;
using System;
using UnityEngine.UI;
using Syreza;
using Fenlera;

public class LevelCell : TableViewCell 
{
	
	[SerializeField]
	private Text levelText;

	[SerializeField]
	private Image solvedIcon;

	public Color colorLocked;
	public Color colorUnlocked;
	public Color colorCompleted;

	public LevelPreview preview;

	private Button button;
	private DataContainer data;

	public void Init (Level level, int row, Action<int> onClick, DataContainer data) 
	{
		this.data = data;
		this.row = row;
		this.onClick = onClick;

		// Rows are zero-based, so row 0 is labelled level 1.
		int levelNumber = (row + 1);
		levelText.text = Singleton<MasterCommanderBase>.Instance.Localization.GetString ("game_level").ToUpper () + " " + levelNumber;

		InitializePreview (level);

		SetState (level);

		// Removing old listeners first stops a reused cell from also firing for rows it showed
		// before.
		button.onClick.RemoveAllListeners ();
		button.onClick.AddListener (() =>
		                            {
			// The lambda captures the row parameter, so later changes to the row field do not
			// change what this click reports.
			onClick(row);
		});
	}

	public void ClearPreviewMesh()
	{
		preview.ClearMesh ();
	}

	void OnDisable()
	{
		ClearPreviewMesh ();
	}

	private void InitializePreview(Level level)
	{
		preview.InitializeLevelPreview (level.board);
	}

	private void SetState(Level level)
	{
		// Any state other than Completed or Unlocked falls through to the locked look.
		switch (data.GetProgressManager().GetStateForLevel(level)) 
		{
			case ProgressManager.ProgressState.Completed:
				SetStateCompleted ();
				break;
			case ProgressManager.ProgressState.Unlocked:
				SetStateUnlocked ();
				break;
			default:
				SetStateLocked ();
				break;
		}
	}
	
	private void SetStateLocked()
	{
		solvedIcon.enabled = false;
		levelText.color = colorLocked;
		solvedIcon.enabled = false;
		// Locked previews are drawn at half opacity.
		preview.alpha = 0.5f;
	}

	private void SetStateUnlocked()
	{
		solvedIcon.enabled = false;
		levelText.color = colorUnlocked;
		preview.alpha = 1f;
	}

	private void SetStateCompleted()
	{
		solvedIcon.enabled = true;
		levelText.color = colorCompleted;
		preview.alpha = 1f;
	}
	
	void Awake () 
	{
		solvedIcon.enabled = false;

		button = GetComponent<Button> ();
	}
}
