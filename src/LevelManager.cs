/*
 * Loads the level set for the current language from Resources, caches one set per language value,
 * and answers pack, chapter and level queries against the current set. Init loads the set for the
 * active language. It reloads whenever Localization raises LocalizationChanged or a settings
 * request gets a response. DidLoadLevelSet fires only when the current set object actually
 * changes. Methods that walk packs by index, such as LevelCount and GlobalLevelNumber, rely on
 * pack ids running from 0 to PackCount()-1.
 */
using Syreza;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager
{
	public delegate void NewPackUnlocked(Pack pack);

	public LevelSet currentLevelSet;

	private readonly Dictionary<string, LevelSet> levelSets = new Dictionary<string, LevelSet>();

	private Localization localization;

	private string levelPath;

	public int ChapterCount
	{
		get
		{
			return this.currentLevelSet.ChapterCount;
		}
	}

	public event Action DidLoadLevelSet;

	public event LevelManager.NewPackUnlocked LevelSetUpdated;

	public LevelManager(string levelPath)
	{
		this.levelPath = levelPath;
		this.localization = Fenlera.Singleton<MasterCommanderBase>.Instance.Localization;
		this.Init();
	}

	private void Init()
	{
		Debug.Log("LevelManager initiating...");
		Language language = this.localization.language;
		this.SetLanguage(language);
		this.localization.LocalizationChanged += delegate(Language newLanguage)
		{
			this.SetLanguage(newLanguage);
		};
		Debug.Log("LevelManager DONE");
		Fenlera.Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests(delegate(Type request, TorroVel.Response response)
		{
			// The response itself is ignored; the current language is reapplied, and a cached set
			// raises no event.
			this.SetLanguage(this.localization.language);
		}, new Type[]
		{
			typeof(TorroVel.RequestSettings)
		});
	}

	private LevelSet LoadLevelSet(Language language)
	{
		string languageValue = language.value;
		// Only a language not yet cached reaches Resources. For levelPath P and language value V
		// the path is LevelSetContainers/P/LevelSetsContainer_V.
		if (!this.levelSets.ContainsKey(languageValue))
		{
			string resourcePath = string.Concat(new string[]
			{
				"LevelSetContainers/",
				this.levelPath,
				"/LevelSetsContainer_",
				languageValue
			});
			Debug.Log("+ + + will load levelet: " + resourcePath);
			LevelSetContainer levelSetContainer = (LevelSetContainer)Resources.Load(resourcePath);
			if (levelSetContainer == null)
			{
				// A missing container is not cached, so the next call for this language tries
				// again.
				return null;
			}
			// The version match can return null, and that null is cached like any other set.
			LevelSet levelSetForVersion = levelSetContainer.GetLevelSetForVersion(Fenlera.Singleton<MasterCommanderBase>.Instance.GetInstallationVersion(), Common.GetClientProperty("ABTestLevelSetVersion", string.Empty));
			this.levelSets.Add(languageValue, levelSetForVersion);
			this.ModifyFirstLevel(levelSetForVersion);
			return levelSetForVersion;
		}
		return this.levelSets[languageValue];
	}

	private void ModifyFirstLevel(LevelSet levelSet)
	{
		if (levelSet != null && levelSet.ChapterCount > 0)
		{
			Chapter chapter = levelSet.chapters[0];
			if (chapter != null && chapter.PackCount > 0)
			{
				Pack pack = chapter.packs[0];
				if (pack != null && pack.LevelCount > 0)
				{
					Level level = pack.levels[0];
					// Only the very first level (ids 0, 0, 0) with a four-character board and
					// exactly one word has its board replaced by that word. Because sets are
					// cached, this runs once per loaded set.
					if (level.chapterId == 0 && level.packId == 0 && level.levelId == 0 && level.board.Length == 4 && level.words.Length == 1)
					{
						level.board = level.words[0];
					}
				}
			}
		}
	}

	public void SetLanguage(Language language)
	{
		LevelSet previousLevelSet = this.currentLevelSet;
		this.currentLevelSet = this.LoadLevelSet(language);
		// Switching to another language's cached set still fires because the reference differs;
		// reapplying the same language does not fire.
		if (this.currentLevelSet != previousLevelSet && this.DidLoadLevelSet != null)
		{
			this.DidLoadLevelSet();
		}
	}

	public string GetRankNameforChapter(int chapterId)
	{
		// Chapter ids start at zero while rank keys start at one, so chapter 0 reads "rank_1".
		int rankNumber = chapterId + 1;
		return Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("rank_" + rankNumber).ToUpper();
	}

	public Pack GetPack(int packId)
	{
		Chapter[] chapters = this.currentLevelSet.chapters;
		// Searches every chapter in order and returns the first pack with this id, or null when
		// none matches. Needs a loaded set.
		foreach (Chapter chapter in chapters)
		{
			foreach (Pack pack in chapter.packs)
			{
				if (pack.packId == packId)
				{
					return pack;
				}
			}
		}
		return null;
	}

	public int PackCount()
	{
		int packCount = 0;
		if (this.currentLevelSet == null)
		{
			return packCount;
		}
		Chapter[] chapters = this.currentLevelSet.chapters;
		foreach (Chapter chapter in chapters)
		{
			packCount += chapter.PackCount;
		}
		return packCount;
	}

	public int LevelCount()
	{
		int levelCount = 0;
		// Sums the level counts of pack ids 0 to PackCount()-1, and PackCount() is recomputed on
		// every pass.
		for (int i = 0; i < this.PackCount(); i++)
		{
			levelCount += this.GetPack(i).LevelCount;
		}
		return levelCount;
	}

	public int GlobalLevelNumber(int packId, int levelIndex)
	{
		int levelsBefore = 0;
		for (int i = 0; i < this.PackCount(); i++)
		{
			if (i == packId)
			{
				// Adds the levels of all earlier packs to the index. With packs of 5 and 8 levels,
				// pack 1 index 2 gives 7. An id at or past the pack count returns the total level
				// count.
				return levelsBefore + levelIndex;
			}
			levelsBefore += this.GetPack(i).LevelCount;
		}
		return levelsBefore;
	}

	public Level GetLevelInPack(int packId, int levelIndex)
	{
		Pack pack = this.GetPack(packId);
		if (pack != null)
		{
			return pack.levels[levelIndex];
		}
		return null;
	}

	public Chapter GetChapter(int chapterId)
	{
		if (this.currentLevelSet.chapters != null)
		{
			// Matches by chapterId rather than by array position, and returns null when nothing
			// matches.
			return Enumerable.FirstOrDefault<Chapter>(this.currentLevelSet.chapters, (Chapter chapter) => chapter.chapterId == chapterId);
		}
		return null;
	}

	public Chapter GetFirstChapter()
	{
		// First throws when the chapter array is empty.
		return Enumerable.First<Chapter>(this.currentLevelSet.chapters);
	}

	public bool IsLastPackInChapter(int packId)
	{
		Pack pack = this.GetPack(packId);
		int chapterId = pack.chapterId;
		// Indexes chapters by the pack's chapterId, so chapter ids must equal their array
		// positions.
		Chapter chapter = this.currentLevelSet.chapters[chapterId];
		Pack lastPack = chapter.packs[chapter.PackCount - 1];
		return lastPack.packId == pack.packId;
	}

	public bool IsLastLevelInPack(int packId, int levelIndex)
	{
		Pack pack = this.GetPack(packId);
		// False when the pack is not found.
		return pack != null && pack.levels.Length - 1 == levelIndex;
	}

	public bool IsLastPack(int packId)
	{
		Pack pack = this.LastPack();
		return packId == pack.packId;
	}

	public bool IsLastPackInChapter(int packId, int levelIndex)
	{
		Pack pack = this.LastPack();
		// True only for the last pack with an index at or past its level count, for example 10
		// levels and index 10.
		return packId == pack.packId && levelIndex >= pack.levels.Length;
	}

	public Pack LastPack()
	{
		if (this.currentLevelSet == null)
		{
			return null;
		}
		// Takes the last pack of the last chapter; the result is null only when no set is loaded.
		Chapter chapter = this.currentLevelSet.chapters[this.currentLevelSet.chapters.Length - 1];
		Pack result = chapter.packs[chapter.packs.Length - 1];
		return result;
	}

	public void RegisterOnLevelsetLoadedListener(Action listener)
	{
		// Clearing first means each registration replaces every earlier listener, including any
		// added through the event.
		this.DidLoadLevelSet = null;
		this.DidLoadLevelSet = (Action)Delegate.Combine(this.DidLoadLevelSet, listener);
	}
}
