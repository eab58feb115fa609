/*
 * A button handler that asks the Notifier to show the campaign follow-us info.
 */
using UnityEngine;

public class CampaignFollowUsButton : MonoBehaviour
{
    void Start()
    {
    }

    public void OpenPopup()
    {
        Notifier.Instance.ShowCampaignFollowUsInfo(0.01f, null, false);
    }
}
