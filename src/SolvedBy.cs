using UnityEngine;
using System;
using Fenlera;
using Syreza;

/// <summary>
/// Estimates the share of players who solved a level: a log curve up to level 500, then a straight
/// line down to the last level.
/// </summary>
public class SolvedBy  {

	private static int linearLevel = 500;

	private static float minPercent = 0.01f;            // 1%

    public static string GetSolvedByTextForLevel(int levelNumber)
    {
        bool show = Common.GetClientProperty<bool>("ShowSolvedBy", false);
        if (!show )
        {
            return string.Empty;
        }

        float percent = SolvedBy.GetPercentCompletedLevel(levelNumber);
        string solvedByText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("solved_by") + " " + percent.ToString("####0.0") + "%";

        return solvedByText.ToUpper();
    }

    public static float GetPercentCompletedLevel(int levelNumber)
    {
        float percent;
        
        if (levelNumber < linearLevel+1)
        {
            percent = GetPercentCompletedLevelByLogFormula(levelNumber);
        }
        else
        {
            percent = GetPercentCompletedLevelByLinearApprox(levelNumber);
        }

        // Clamp to [1%, 100%] so the label never shows zero or more than everything, whichever
        // formula ran.
        percent = Mathf.Min(percent, 1);
        percent = Mathf.Max(percent, minPercent);

        return percent * 100;
	}

	public static float GetPercentCompletedLevelByLogFormula(int levelNumber)
	{
		float L = levelNumber + 1;
        float a = 2.2f;

        float b = 2.3f;
        string language = Singleton<MasterCommanderBase>.Instance.Localization.language.value;
        // A generator of its own, seeded from the language hash, makes the offset repeat for one
        // language and leaves the shared Unity random state alone.
        System.Random generator = new System.Random(language.GetHashCode());
        float random = -0.1f + (float)generator.NextDouble() * 0.2f;       // Makes sure that each language has a different distribution but the same over all distribution.  
        b += random;

		// With the offset in [-0.1, 0.1], b lies in [2.2, 2.4], so languages show slightly
		// different percentages for the same level.
		float p = 1  + (1 - Mathf.Pow(Mathf.Log10(L*a), b))/14 - 0.07f;        // Chosen to be in range [1, 0]  for [1,1000] inputs
		return p;
	}

	public static float GetPercentCompletedLevelByLinearApprox(int levelNumber)
	{
		float linearLevelPercent = GetPercentCompletedLevelByLogFormula(linearLevel);
        float levelCount = Singleton<MasterCommanderBase>.Instance.LevelManagerMain.LevelCount();
		// Line from the level-500 value down to zero at the last level; if the level count equals
		// 500 this divides by zero.
		float slope = linearLevelPercent/(levelCount - linearLevel);
		float p = linearLevelPercent - slope*(levelNumber - linearLevel);
		return p;
	}

}
