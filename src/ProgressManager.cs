/*
 * Tracks puzzle progress in one Progress entry per key plus language. The rank is the current
 * chapter, and a map from pack-in-chapter index gives the next unsolved level in each of its
 * packs. Chapter, pack and level states are all derived by comparing against that rank and map.
 * DidCompleteLevel advances the map, grows brain size, promotes the rank when the chapter is
 * finished and reports the result. SoftUpdateProgress merges outside progress only forward. Most
 * changes end with userProperties.Save and OnStatsUpdated.
 */
using System;
using System.Collections.Generic;
using Fenlera;
using Syreza;
using UnityEngine;

public class ProgressManager
{
	/// <summary>
	/// DidCompleteLevel returns only Level, Pack, Chapter, CampaignLevel or None.
	/// </summary>
	public enum LevelCompleteType
	{
		Level,
		Pack,
		Chapter,
		ExtraPackLevel,
		ExtraPackLevelAlreadyCompleted,
		ExtraPackPackComplete,
		CampaignLevel,
		None
	}

	public enum ProgressState
	{
		Locked,
		Unlocked,
		Completed
	}

	public event Action OnStatsUpdated;
	
	/// <summary>
	/// Prepended to the language code to name the Progress entry and the reported progress id. With
	/// the default empty key the name is just the language.
	/// </summary>
	private string key;
	private UserProperties userProperties;
	private LevelManager levelManager;
    /// <summary>
    /// Brain size as it was before the last CalculateNewBrainSize call. It stays 0 until that first
    /// call.
    /// </summary>
    private int previousBrainSize;
	
	public ProgressManager (LevelManager levelManager, string key = "")
	{
		this.key = key;
		this.levelManager = levelManager;

		userProperties = UserPropertiesBase<UserProperties>.Instance;
	}

	public void StartLevel(int packId, int levelId)
	{
		// Packs pack and level into one int, so pack 3 level 7 becomes 307, which
		// CurrentLevelForTracking reads back. The value stays unambiguous only while levelId is
		// below 100.
		PlayerPrefs.SetInt("lastStartedLevel",packId*100+levelId);
	}
	
	/// <summary>
	/// Records a solved level and classifies it. Only a level at or past the pack's frontier
	/// advances progress. Chapter completion is tested before pack completion, and reports are sent
	/// only when something advanced.
	/// </summary>
	public LevelCompleteType DidCompleteLevel (Level level, int hintsUsed, double duration)
	{
		LevelCompleteType completeType = LevelCompleteType.Level;
		var currentRank = CurrentRank;
		// In the main campaign, a level outside the current rank's chapter changes nothing and
		// returns None. Other campaigns carry on.
		if (level.chapterId != currentRank)
		{
			if(DataHolder.Instance.ActiveCampaign.IsMain()){
				completeType = LevelCompleteType.None;
				return completeType;
			}
		}
		Chapter chapter = levelManager.GetChapter (level.chapterId);
		Pack pack = levelManager.GetPack (level.packId);
		int levelInPack = CurrentLevelInPack(pack);

		// The stored value is the next level index, so solving level 4 stores 5. Replaying an
		// earlier level yields None, but OnStatsUpdated and the campaign branch below still run.
		if (level.levelId >= levelInPack)
		{
			var progress = GetProgressForCurrentLanguage ();
			progress.currentLevelsInPacks [pack.packInChapterId] = level.levelId + 1;
			level.solvedCount ++;
			userProperties.Save ();
		}
		else
		{
			completeType = LevelCompleteType.None;
		}

		if(completeType != LevelCompleteType.None) {
			CalculateNewBrainSize(level);
			// The chapter test comes first because finishing the last pack also finishes the
			// chapter. Clearing the map starts every pack of the new chapter at level 0.
			if (GetStateForChapter (chapter) == ProgressState.Completed) {
				var progress = GetProgressForCurrentLanguage ();
				progress.currentRank++;
				progress.currentLevelsInPacks = new Dictionary<int, int> ();
				userProperties.Save ();
				// Hints are granted only while the hintometer is off. Chapter and pack completion
				// give the same packHintReward.
				if(!HintometerLayoutAdjuster.IsHintometerEnabled()) {
					UserMethods.GiveHints (userProperties.packHintReward, HintDepositRequest.PACK_COMPLETE, null);
				}
				completeType = LevelCompleteType.Chapter;
			} else if(GetStateForPack (pack) == ProgressState.Completed) {
				if(!HintometerLayoutAdjuster.IsHintometerEnabled()) {
					UserMethods.GiveHints (userProperties.packHintReward, HintDepositRequest.PACK_COMPLETE, null);
				}
				completeType = LevelCompleteType.Pack;
			} else {
				completeType = LevelCompleteType.Level;
			}
		}

		if(completeType != LevelCompleteType.None) {
			// Reports use a 1-based level number (levelId + 1) and the same key-plus-language id
			// that names the Progress entry.
			UserMethods.ReportLevelCompleted (level.chapterId, pack.packInChapterId, level.levelId+1, key + MasterCommanderBase.Instance.Localization.language.value, UserPropertiesBase<UserProperties>.Instance.playerProgress.brainSize);
			UserMethods.LevelCompleted (level.packId, level.levelId, UserPropertiesBase<UserProperties>.Instance.playerProgress.hints, key + MasterCommanderBase.Instance.Localization.language.value, hintsUsed, (int) duration);
		}
		if(OnStatsUpdated != null){
			OnStatsUpdated ();
		}
		// Outside the main campaign the level is also flagged in PlayerPrefs, and the result
		// becomes CampaignLevel even if it was None.
		if(!DataHolder.Instance.ActiveCampaign.IsMain()){
			DidCompleteCampaignLevel(DataHolder.Instance.ActiveCampaign.GetKeyForYear(), level.levelId);
			completeType = LevelCompleteType.CampaignLevel;
		}
		return completeType;
	}

	public void DidCompleteCampaignLevel(string levelKey, int level){
		// Stored under "<levelKey>:<level>" with value 1, which GetIsCampaignLevelCompleted
		// compares against.
		PlayerPrefs.SetInt(levelKey+":"+level,1);
	}

	public bool GetIsCampaignLevelCompleted(string levelKey, int level){
		return PlayerPrefs.GetInt(levelKey+":"+level,0) == 1;
	}
	
	/// <summary>
	/// Earlier chapters are Completed and later ones Locked. The current chapter is Completed only
	/// when each pack's stored level, keyed by its position i in chapter.packs, reaches its
	/// LevelCount. A missing key counts as 0.
	/// </summary>
	public ProgressState GetStateForChapter (Chapter chapter)
	{
		if (chapter.chapterId < CurrentRank) {
			return ProgressState.Completed;
		} else if (chapter.chapterId == CurrentRank) {
			var progress = GetProgressForCurrentLanguage ();
			for (int i = 0; i < chapter.PackCount; i++) {
				var pack = chapter.packs [i];
				var levelInPack = progress.currentLevelsInPacks.ContainsKey (i) ? progress.currentLevelsInPacks [i] : 0;
				if (levelInPack < pack.LevelCount) {
					return ProgressState.Unlocked;
				}
			}
			return ProgressState.Completed;
		}
		return ProgressState.Locked;
	}

	public bool HasUserPlayedAPack(){
		bool playedAPack = false;
		// Returns true if either of the first two packs is completed.
		if (GetStateForPack(levelManager.GetPack(0)) == ProgressState.Completed){
			playedAPack = true;
		}
		if (GetStateForPack(levelManager.GetPack(1)) == ProgressState.Completed){
			playedAPack = true;
		}

		return playedAPack;
	}
	
	/// <summary>
	/// Uses the same rule as GetStateForChapter for a single pack, keyed by packInChapterId.
	/// </summary>
	public ProgressState GetStateForPack (Pack pack)
	{
		if (pack.chapterId < CurrentRank) {
			return ProgressState.Completed;
		} else if (pack.chapterId == CurrentRank) {
			var progress = GetProgressForCurrentLanguage ();
			var levelInPack = progress.currentLevelsInPacks.ContainsKey (pack.packInChapterId) ? progress.currentLevelsInPacks [pack.packInChapterId] : 0;
			if (levelInPack < pack.LevelCount) {
				return ProgressState.Unlocked;
			}
			return ProgressState.Completed;
		}
		return ProgressState.Locked;
	}

	/// <summary>
	/// Inside the current chapter, compares levelId with the pack frontier. With a frontier of 3,
	/// level 2 is Completed, 3 is Unlocked and 4 is Locked.
	/// </summary>
	public ProgressState GetStateForLevel (Level level)
	{
		int chapterId = level.chapterId;
		int curChapterId = CurrentRank;
		if (chapterId < curChapterId) {
			return ProgressState.Completed;
		} else if (chapterId > curChapterId) {
			return ProgressState.Locked;
		}
		Pack pack = levelManager.GetPack (level.packId);
		int levelInPackId = level.levelId;
		int curLevelInPackId = CurrentLevelInPack (pack);
		if (levelInPackId < curLevelInPackId) {
			return ProgressState.Completed;
		} else if (levelInPackId > curLevelInPackId) {
			return ProgressState.Locked;
		}
		return ProgressState.Unlocked;
	}
	
	/// <summary>
	/// Returns null after the last level of a pack and never crosses into the next pack.
	/// </summary>
	public Level GetNextLevel (Level level)
	{
		Level result = null;
		Pack pack = levelManager.GetPack (level.packId);
		if (level.levelId + 1 < pack.LevelCount) {
			result = levelManager.GetLevelInPack (level.packId, level.levelId + 1);
		}
		return result;
	}

	public int CurrentRank {
		get {
			var progress = GetProgressForCurrentLanguage();
			return progress.currentRank;
		}
		// Writing the rank persists it and notifies listeners, but leaves the pack map as it is.
		set {
			var progress = GetProgressForCurrentLanguage();
			progress.currentRank = value;
			userProperties.Save();
			if(OnStatsUpdated != null) {
				OnStatsUpdated();
			}
		}
	}

	public string GetNameForCurrentRank(int diff = 0) {
		// Rank strings are 1-based, so rank 0 with diff 0 reads "rank_1". A diff of 1 names the
		// next rank.
		int rankNumber = CurrentRank + 1 + diff;
		return MasterCommanderBase.Instance.Localization.GetString ("rank_" + rankNumber);
	}
	
	/// <summary>
	/// Returns 0 for packs of later chapters, LevelCount for earlier chapters (all solved) and the
	/// stored value for the current chapter.
	/// </summary>
	public int CurrentLevelInPack (Pack pack)
	{
		int levelInPack = 0;
		if (CurrentRank < pack.chapterId) {
			levelInPack = 0;
		} else if (CurrentRank > pack.chapterId) {
			levelInPack = pack.LevelCount;
		} else {
			var levelsInPacks = CurrentLevelsInCurrentRank;
			if (levelsInPacks.ContainsKey (pack.packInChapterId)) {
				levelInPack = levelsInPacks [pack.packInChapterId];
			}
		}
		return levelInPack;
	}

	private Dictionary<int,int> CurrentLevelsInCurrentRank {
		get {
			var progress = GetProgressForCurrentLanguage();
			return progress.currentLevelsInPacks ;
		}
		set {
			var progress = GetProgressForCurrentLanguage();
			progress.currentLevelsInPacks = value;
			userProperties.Save();
			if(OnStatsUpdated != null) {
				OnStatsUpdated();
			}
		}
	}
	
	public float TotalProgress {
		get {
			int allLevelsCount = levelManager.LevelCount ();
			int completedCount = NumCompletedLevels ();
			// Gives a percentage from 0 to 100, so 45 of 300 levels gives 15.
			return ((float) completedCount / allLevelsCount) * 100;
		}
	}

	public int CurrentLevelForTracking {
		get {
			return PlayerPrefs.GetInt("lastStartedLevel",0);
		}
	}

	/// <summary>
	/// Walks packs in GetPack index order and stops at the first pack of a later chapter. The count
	/// is right only if packs are ordered by chapter.
	/// </summary>
	public int NumCompletedLevels ()
	{
		int completedCount = 0;
		int currentRank = CurrentRank;
		for (int i = 0; i < levelManager.PackCount(); i++) {
			Pack pack = levelManager.GetPack(i);
			if(pack.chapterId < currentRank) {
				completedCount += pack.LevelCount;
			} else if(pack.chapterId == currentRank) {
				int levelInPack = CurrentLevelInPack(pack);
				completedCount += levelInPack;
			} else if(pack.chapterId > currentRank) {
				break;
			}
		}
		return completedCount;
	}

	/// <summary>
	/// Turns server data into a Progress whose list index becomes the pack-in-chapter key, then
	/// merges it through SoftUpdateProgress.
	/// </summary>
	public void ParseServerProgress(ServerProgress serverProgress) {
		Progress progress = new Progress (serverProgress.language);
		progress.currentRank = serverProgress.currentChapter;
		progress.currentLevelsInPacks = new Dictionary<int, int> ();
		if (serverProgress != null && serverProgress.currentLevelByPack != null) {
			for (var packId = 0; packId < serverProgress.currentLevelByPack.Count; packId++) {
				progress.currentLevelsInPacks[packId] = serverProgress.currentLevelByPack[packId];
			}
		}

		SoftUpdateProgress (progress);
	}

	/// <summary>
	/// Never moves progress backward. A lower rank is ignored without saving or notifying. A higher
	/// rank replaces the map wholesale. An equal rank keeps the per-pack maximum, so local {0:3,
	/// 1:5} with new {0:4, 1:2} gives {0:4, 1:5}.
	/// </summary>
	public void SoftUpdateProgress(Progress newProgress) {
		var locProgress = GetProgressForLanguage(newProgress.language);
		
		if (newProgress.currentRank < locProgress.currentRank) {
			return;
		}
		
		if (newProgress.currentRank > locProgress.currentRank)
		{
			locProgress.currentRank = newProgress.currentRank;
			locProgress.currentLevelsInPacks = newProgress.currentLevelsInPacks;
		}
		else if (newProgress.currentRank == locProgress.currentRank) 
		{
			// Since we don't know yet if we will report back to the server immediately,
			// We need to check for an updated progress
			foreach (int key in newProgress.currentLevelsInPacks.Keys) {
				int locLevel = locProgress.currentLevelsInPacks.ContainsKey(key) ? locProgress.currentLevelsInPacks[key] : 0;
				int serverLevel = newProgress.currentLevelsInPacks[key]; 
				if (serverLevel > locLevel) {
					locProgress.currentLevelsInPacks[key] = serverLevel;
				}
			}
		}
		
		// Consistency Check & Update
		Chapter newChapter = levelManager.GetChapter (locProgress.currentRank);
		// If the merged map finishes every pack of the current chapter, the rank is promoted and
		// the map cleared, as in DidCompleteLevel. This happens at most once per call.
		int packCount = newChapter.PackCount;
		bool chapterFinished = true;
		for (int i = 0; i < packCount; i++) {
			Pack pack = levelManager.GetPack(newChapter.packs[i].packId);
			int levelInPack = locProgress.currentLevelsInPacks.ContainsKey (i) ? locProgress.currentLevelsInPacks [i] : 0;
			if (levelInPack < pack.LevelCount) {
				chapterFinished = false;
			}
		}
		if (chapterFinished) {
			locProgress.currentRank++;
			locProgress.currentLevelsInPacks = new Dictionary<int, int> ();
		}
		
		// Saves and notifies even when the merge changed nothing.
		userProperties.Save();
		if(OnStatsUpdated != null) {
			OnStatsUpdated();
		}
	}

    public int GetCurrentBrainSize()
    {
        return userProperties.playerProgress.brainSize;
    }

    public int GetPreviousBrainSize()
    {
        return previousBrainSize;
    }

    /// <summary>
    /// Stores the old value first so callers can compare GetPreviousBrainSize with
    /// GetCurrentBrainSize. The gain equals the level's TileCount.
    /// </summary>
    public void CalculateNewBrainSize(Level level)
    {
        this.previousBrainSize = GetCurrentBrainSize();
        IncreaseBrainSize(level.TileCount);
    }

    private void IncreaseBrainSize(int amount)
    {
        int previousBrainSize = userProperties.playerProgress.brainSize;
        int newBrainSize = previousBrainSize + amount;
        userProperties.playerProgress.brainSize = newBrainSize;
        userProperties.Save();
        if (OnStatsUpdated != null)
        {
            OnStatsUpdated();
        }
    }

    /// <summary>
    /// Only ever raises the value. Unlike IncreaseBrainSize it neither saves nor raises
    /// OnStatsUpdated.
    /// </summary>
    public void SoftUpdateBrainSize(int brainSize)
    {
        if (brainSize > userProperties.playerProgress.brainSize)
        {
            userProperties.playerProgress.brainSize = brainSize;
        }
    }
    
    /// <summary>
    /// Matches entries on key + lang. A missing entry is created and appended to the persisted
    /// list, but not saved here.
    /// </summary>
    private Progress GetProgressForLanguage(string lang) {
        string realLang = key + lang;
		List<Progress> allProgresses = userProperties.playerProgress.progress;
		foreach (Progress prog in allProgresses) {
            if (prog.language == realLang) return prog;
		}
		Progress newProgress = new Progress (realLang);
		allProgresses.Add (newProgress);
		return newProgress;
	}
	
	private Progress GetProgressForCurrentLanguage() {
		string lang = MasterCommanderBase.Instance.Localization.language.value;
		return GetProgressForLanguage(lang);
	}
}
