/*
 * Reads and spends the player's hints for words in a level, storing changes in
 * UserProperties.Instance.playerProgress and saving after each one. UseHint checks the balance
 * read from playerProgress.hints. If there is at least one hint, it records the hint through
 * SaveHint and then calls UserMethods.UseHints with the pack, the level and the current language.
 * NotifyHintsGiven shows a localized toast after a delay, using a coroutine.
 */
using UnityEngine;
using System.Collections;
using Syreza;
using System.Collections.Generic;
using Fenlera;

public class HintsManager : MonoBehaviour 
{
	public HintsManager()
	{

	}

	public int GetNumHintsUsedForWord(Level level, int wordIndex)
	{
		// The trailing argument is always 0 here; the parsed result then gives the hint count for
		// one word index.
		ParsedUsedHints parsedHints = UserProperties.Instance.playerProgress.ParsedUsedHintsOnLevel (level.packId, level.levelId, 0);
        int hintsUsed = parsedHints.GetHintsForWordIndex(wordIndex);

        return hintsUsed;
	}

	public bool UseHint(Level level, int wordIndex, int wordCount)
	{
		bool canUse = true;
		
		var balance = HintBalance ();

		// At a balance of 0 or less, nothing is saved or sent and false is returned.
		if (balance < 1) 
		{
			canUse = false;
		} 
		else 
		{
			// Local progress is saved before UserMethods.UseHints runs, so the hint stays recorded
			// even if that call throws.
			SaveHint(level, wordIndex, wordCount);
            UserMethods.UseHints (1, level.packId, level.levelId, Singleton<MasterCommanderBase>.Instance.Localization.language.value);
		}
		
		return canUse;
	}

	public void SaveHint(Level level, int wordIndex, int wordCount)
	{
		UserProperties.Instance.playerProgress.UseHintOnLevel (level.packId, level.levelId, wordIndex, wordCount);
		
		UserProperties.Instance.Save ();
	}

    public void AddHintsForDiscoveredWord(Level level, int wordIndex, int wordLength, int wordCount)
    {
        UserProperties.Instance.playerProgress.SetDiscoveredWordAsHinted(level.packId, level.levelId, wordIndex, wordLength, wordCount);

        UserProperties.Instance.Save();
    }
	
	public int HintBalance()
	{
        return UserProperties.Instance.playerProgress.hints;
	}
	
	public void NotifyHintsGiven (int amount, float delay = 0)
	{
		StartCoroutine (NotifyHintsGivenWithDelay (amount, delay));
	}
	
	private IEnumerator NotifyHintsGivenWithDelay (int amount, float delay)
	{
		yield return new WaitForSeconds (delay);

		// An amount of 1, or of 0 or less, uses the singular key. The amount is passed to the
		// format string as its first argument.
		string key = amount > 1 ? "hints_purchase_toast" : "hint_purchase_toast";
		string toastFormat = Singleton<MasterCommanderBase>.Instance.Localization.GetString (key);
        Notifier.Instance.Toast (string.Format (toastFormat, amount));
	}
}
