/*
 * Fills one campaign reward row: the campaign's collectable sprite with a tier label, an equals
 * sign, and a hint count with its localized name. Init sets every label in one call, and GetHeight
 * reports the row's height from its RectTransform size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignRewardRowController : MonoBehaviour
{
    [SerializeField]
    private Image collectableImage;
    [SerializeField]
    private WBText collectableText;

    [SerializeField]
    private Image hintImage;
    [SerializeField]
    private WBText hintText;

    [SerializeField]
    private WBText equalsText;

    [SerializeField]
    private Image rowBackground;


    public void Init(int tierMin, int? tierMax, int hintAmount, Color popupBackgroundColor)
    {
        collectableImage.sprite = Fenlera.Singleton<DataHolder>.Instance.ActiveCampaign.GetCollectableSprite();

        // The count comes first, then a space and the uppercased localized game_hints word, so 5
        // gives "5 " followed by that word.
        string hintRewardText = hintAmount + " " + Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString("game_hints").ToUpper();

        string tierString;

        // With no upper bound the label is only the minimum; tierMin 3 and tierMax 7 give "3-7".
        if (tierMax.HasValue)
        {
            tierString = tierMin + "-" + tierMax;
        }
        else
        {
            tierString = tierMin.ToString();
        }

        equalsText.ForceSetText("=");

        // A range whose ends match collapses to one number, so 3 and 3 shows "3" rather than
        // "3-3".
        if (tierMin == tierMax.GetValueOrDefault() && tierMax.HasValue)
        {
            tierString = tierMin.ToString();
        }

        collectableText.ForceSetText(tierString);
        hintText.ForceSetText(hintRewardText);

        int playerHintCount = CampaignCollectableHelper.GetHintCountForCollectables(Fenlera.Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign().GetCampaignKey());
    }

    public float GetHeight()
    {
        return GetComponent<RectTransform>().sizeDelta.y;
    }


}
