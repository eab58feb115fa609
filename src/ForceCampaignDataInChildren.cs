using UnityEngine;

/// <summary>
/// Makes every campaign restyling component under this object use the given campaign's data
/// instead of the active campaign's.
/// </summary>
public class ForceCampaignDataInChildren : MonoBehaviour
{
    public void ForceDataInChildren(DataContainer data)
    {
        foreach (CampaignUIModifier modifier in GetComponentsInChildren<CampaignUIModifier>(true))
        {
            modifier.SetForcedData(data);
        }
    }
}
