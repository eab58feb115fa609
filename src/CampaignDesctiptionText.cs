/*
 * Fills the attached Text with the localized campaign challenge description. It runs on Start and
 * on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

using Syreza;

[RequireComponent(typeof(Text))]
public class CampaignDesctiptionText : MonoBehaviour
{
    void Start()
    {
        SetText();
    }

    void OnEnable()
    {
        SetText();
    }

    void SetText()
    {
        Text text = GetComponent<Text>();

        string collectableName = DataHolder.Instance
                                     .ActiveCampaign
                                     .GetCollectableNameForAmount(0);

        string localizationFormat = MasterCommanderBase.Instance.Localization.GetString("campaign_challenge_description");

        // The collectable name that the active campaign returns for amount 0 is placed into the
        // localized format string.
        text.text = string.Format(localizationFormat, collectableName);
    }
}
