/*
 * Holds the player's saved settings and progress, which Load and Save store through
 * dataPersistence under the keys "Settings" and "PlayerProgress". It also reads tunable values
 * from client properties with built-in defaults and keeps one-time popup flags in PlayerPrefs.
 */
using UnityEngine;
using Fenlera;
using System;

[System.Serializable]
public class Settings
{
	public bool musicOn;
	public bool facebookOn;
	public string language;
	bool _soundOn;

	/// <summary>
	/// New settings start with sound on and music off; language stays null.
	/// </summary>
	public Settings()
	{
		soundOn = true;
		musicOn = false;
	}

	public bool soundOn {
		get
		{
			return _soundOn;
		}
		set
		{
			_soundOn = value;
		}
	}
}

public class UserProperties : UserPropertiesBase<UserProperties>
{
	readonly string settingsKey = "Settings";
	readonly string playerProgressKey = "PlayerProgress";

	static readonly int DEFAULT_HINT_REWARD = 1;
	static readonly int DEFAULT_SHARE_HINT_REWARD = 3;
    static readonly int DEFAULT_STORE_SHARE_HINT_REWARD = 10;
    static readonly bool DEFAULT_HINT_DISCOVERED_WORDS = true;
	static readonly bool DEFAULT_UNSOLVABLE_BOARD_NOTIFICATION = true;
	static readonly bool DEFAULT_MUSIC_ON_FROM_START = false;

	public Settings settings = new Settings();
	public PlayerProgress playerProgress = new PlayerProgress();

	public virtual int packHintReward
	{
		get
		{
			// Reads client property "packHintsReward" with DEFAULT_HINT_REWARD, 1, passed as the
			// default; the other tunables follow the same pattern.
			return Common.GetClientProperty("packHintsReward", DEFAULT_HINT_REWARD);
		}
	}

	public virtual int packHintShareReward
	{
		get
		{
			return Common.GetClientProperty("shareHintsReward", DEFAULT_SHARE_HINT_REWARD);
		}
	}

    public virtual int storeHintShareReward
    {
        get
        {
            return Common.GetClientProperty("storeShareHintsReward", DEFAULT_STORE_SHARE_HINT_REWARD);
        }
    }

	public virtual bool hintDiscoveredWords
	{
		get
		{
			return Common.GetClientProperty("hintsForDiscoveredWords", DEFAULT_HINT_DISCOVERED_WORDS);
		}
	}

	public virtual bool unsolvableBoardNotificationEnabled
	{
		get
		{
			return Common.GetClientProperty("unsolvableBoardNotification", DEFAULT_UNSOLVABLE_BOARD_NOTIFICATION);
		}
	}

	public virtual bool switchToMultipeWordsPopupShown
	{
		get
		{
			int value = PlayerPrefs.GetInt("switchToMultipleWordsPopupShown", 0);
            // Only a stored 1 reads as true here, whereas the Convert.ToBoolean flags below treat
            // any non-zero value as true.
            return (value == 1) ? true : false;
		}
		set
		{
            int intValue = (value) ? 1 : 0;
			PlayerPrefs.SetInt("switchToMultipleWordsPopupShown", intValue);
		}
	}

	public virtual bool wrongSequenceLengthPopupShown
	{
		get
		{
			int value = PlayerPrefs.GetInt("wrongSequenceLengthPopupShown", 0);
			return (value == 1) ? true : false;
		}
		set
		{
			int intValue = (value) ? 1 : 0;
			PlayerPrefs.SetInt("wrongSequenceLengthPopupShown", intValue);
		}
	}

	public virtual bool tutorialDuringGameShown
	{
		get
		{
			int value = PlayerPrefs.GetInt("tutorialDuringGameShown", 0);
			return Convert.ToBoolean(value);
		}
		set
		{
			PlayerPrefs.SetInt("tutorialDuringGameShown", Convert.ToInt32(value));
		}
	}

	public virtual bool itBecomesHarderPopupShown
	{
		get
		{
			int value = PlayerPrefs.GetInt("itBecomesHarderPopupShown", 0);
			return Convert.ToBoolean(value);
		}
		set
		{
			PlayerPrefs.SetInt("itBecomesHarderPopupShown", Convert.ToInt32(value));
		}
	}
	#region implemented abstract members of UserPropertiesBase

	protected override void Load()
	{
		// Fresh Settings and PlayerProgress objects are passed as defaults for keys not yet saved.
		settings = dataPersistence.Get<Settings>(settingsKey, new Settings ());
		playerProgress = dataPersistence.Get<PlayerProgress>(playerProgressKey, new PlayerProgress ());
	}

	public override bool Save()
	{
		// Both Put calls run before the results are combined, so a failed settings write still
		// lets progress be saved.
		bool settingsSaved = dataPersistence.Put(settingsKey, settings);
		bool progressSaved = dataPersistence.Put(playerProgressKey, playerProgress);
		return settingsSaved && progressSaved;
	}

	public bool musicOnFromStart
	{
		get
		{
			// Returns false without reading settings or client properties.
			return false;
		}
	}
	#endregion
}
