/*
 * Switches the campaign play button between a playable and an already-played look, depending on
 * whether today's level is done. The state is rechecked on Start, on enable, when data is set, on
 * resume from pause and through DidCompleteLevel. A tap starts today's level through the campaign
 * view only while that level is unplayed.
 */
using UnityEngine;
using UnityEngine.UI;
using Syreza;

public class CampaignViewPlayButton : MonoBehaviour
{
    [SerializeField]
    private CampaignView campaignView;
    [SerializeField]
    private WBText text;
    [SerializeField]
    private CampaignImageModifier modifier;

    [SerializeField]
    private Color disabledColor;

    [SerializeField]
    private RectTransform topTransform;

    [SerializeField]
    private DataContainer data;

    private void Start()
    {
        UpdateState();
    }

    /// <summary>
    /// CampaignView calls this on each will-show with the active campaign.
    /// </summary>
    public void SetData(DataContainer data)
    {
        this.data = data;
        UpdateState();
    }

    private void OnEnable()
    {
        UpdateState();
    }

    public void OnTap()
    {
        if( data != null && !data.IsLevelOfTodayPlayed() )
        {
            campaignView.StartGame( data.LevelToday() );
        }
    }

    public void DidCompleteLevel(int levelId)
    {
        UpdateState();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Only a resume (pauseStatus false) triggers a recheck, picking up changes made while the
        // app was in the background.
        if (!pauseStatus)
        {
            UpdateState();
        }
    }

    private void UpdateState()
    {
        // Until data is set, the button keeps whatever look it already has.
        if (data == null)
            return;

        if( data.IsLevelOfTodayPlayed() )
        {
            // A played level gets the played label and the disabled colour; otherwise the play
            // label and the modifier's swap are applied.
            text.SetKey( "campaign_levellist_played_button" );
            modifier.ForceColor( disabledColor );
        }
        else
        {
            text.SetKey( "campaign_levellist_play_button" );
            modifier.ForceSwap();
        }
    }
}
