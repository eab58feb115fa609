/*
 * Static wrappers that send custom, level-start and level-end events to Fabric Answers, naming
 * levels by pack, and for completed packs in chapters 3 or 9 also report the end of the tutorial
 * through WB2Adjust.
 */
using System.Collections.Generic;
using Fabric.Answers;
using UnityEngine;

/// <summary>
/// Sherlock retains was the codename for the WB2 version of Anlaytics. <see cref="Analytics">Analytics</see>
/// </summary>
public class SherlockTracking {

    
    public static void TrackEvent(string eventToLog, Dictionary<string, object> customOptions = null) {
        Answers.LogCustom(eventToLog,customOptions);
    }

    public static void TrackLevelStart(Level level)
    {
        // A packId of 7 gives the event name "Pack 7", with the level id under the "Level" key.
        string name = $"Pack {level.packId}";
        Dictionary<string, object> options = new Dictionary<string, object>();
        options.Add("Level", level.levelId);

        Answers.LogLevelStart(name, options);
    }

    public static void TrackLevelEnd(Level level, bool packCompleted, Dictionary<string, object> customOptions = null)
    {
        // Chapters 3 and 9 trigger the same call, and only when the pack is completed.
        if (packCompleted && level.chapterId == 3)
        {
            WB2Adjust.AdjustFB_EndOfTutorial();
        }
        if (packCompleted && level.chapterId == 9)
        {
            WB2Adjust.AdjustFB_EndOfTutorial();
        }
        
        string name = $"Pack {level.packId}";
        // Every call passes null and true as the second and third arguments.
        Answers.LogLevelEnd(name, null, true, customOptions);
    }
}
