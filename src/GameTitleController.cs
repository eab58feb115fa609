using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game screen's heading: the pack name (or the campaign's name) and "LEVEL n/m" for the level
/// being played.
/// </summary>
public class GameTitleController : MonoBehaviour
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text levelText;

    public void SetLevel(Level level, DataContainer data)
    {
        Pack pack = data.GetLevelManager().GetPack(level.packId);
        titleText.text = data.IsMain()
            ? pack.GetTidyPackName().ToUpper()
            : CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", true);

        string levelWord = Singleton<MasterCommanderBase>.Instance.Localization.GetString("game_level").ToUpper();
        int levelCount = data.IsMain() ? pack.LevelCount : data.GetCampaignLength();
        levelText.text = levelWord + " " + (level.levelId + 1) + "/" + levelCount;
    }
}
