using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts seconds played per level in PlayerPrefs, saving every second, and only for levels in the
/// current rank or above.
/// </summary>
public class LevelTimer : MonoBehaviour
{
    /// <summary>
    /// Has the level timer been started?
    /// </summary>
    private bool m_isRunning;

    /// <summary>
    /// What level is the timer currently running for?
    /// </summary>
    private string currentLevelKey;

    /// <summary>
    /// The "last played chapter" key used in Playerprefs
    /// </summary>
    private const string timedProgressChapterKey = "lastPlayedChapterKey";

    private Level level;

    public int duration { get; private set; }

    public void TryStartTimer(Level level)
    {
        if (level == null)
        {
            return;
        }

        this.level = level;

        var progressChapter = level.chapterId;
        var currentRank = Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.ProgressManagerMain.CurrentRank;
        var lastPlayedChapter = PlayerPrefs.GetInt(timedProgressChapterKey, 0);

        // Reset timers if new chapter has been reached
        if (currentRank > lastPlayedChapter)
        {
            ClearAllTimers();
            PlayerPrefs.SetInt(timedProgressChapterKey, currentRank);
        }

        if (progressChapter < currentRank)
        {
            return;
        }

        // Get the last timer value for the current level
        currentLevelKey = GetKeyForLevel(level.packId, level.levelId);
        this.duration = PlayerPrefs.GetInt(currentLevelKey, 0);

        // Start the timer
        CancelInvoke("AddSecond");
        // CancelInvoke first keeps repeated calls, such as focus regained, from stacking several
        // one-second ticks.
        InvokeRepeating("AddSecond", 0f, 1.0f);
        m_isRunning = true;
    }

    public void Stop()
    {
        m_isRunning = false;
        CancelInvoke("AddSecond");
    }

    private void OnEnable()
    {
        TryStartTimer(level);
    }

    private void OnDisable()
    {
        // Clearing the level means OnEnable cannot resume the timer until TryStartTimer is called
        // again with a level.
        level = null;
        Stop();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus pauses the ticks but keeps the timer running, so only a running timer
        // resumes when focus returns.
        if (!hasFocus)
        {
            CancelInvoke("AddSecond");
        }
        else if (m_isRunning)
        {
            TryStartTimer(level);
        }
    }

    /// <summary>
    /// Called from the invoke timer - adds a second and stores the value.
    /// </summary>
    private void AddSecond()
    {
        duration++;
        PlayerPrefs.SetInt(currentLevelKey, duration);
    }

    private string GetKeyForLevel(int packInChapter, int levelInPack)
    {
        // The key holds only pack and level ids, so levels in different chapters with the same ids
        // share a timer.
        return "levelTimeKey_" + packInChapter + "_" + levelInPack;
    }


    /// <summary>
    /// Used to clear any existing timers in case the player reaches a new chapter.
    /// </summary>
    private void ClearAllTimers()
    {
        // Clears only pack and level ids 0 to 3.
        for (int p = 0; p < 4; p++)
        {
            for (int l = 0; l < 4; l++)
            {
                PlayerPrefs.SetInt(GetKeyForLevel(p, l), 0);
            }
        }

        PlayerPrefs.Save();
    }

}
