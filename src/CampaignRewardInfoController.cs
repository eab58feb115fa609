/*
 * Builds a scrollable table of campaign reward tiers, one instantiated row per tier, from the
 * active or next seasonal campaign. It then grows the popup and the row container by the total row
 * height. The popup's growth is capped at 5.5 rows, and the view scrolls to the top.
 */
using Fenlera;
using UnityEngine;

public class CampaignRewardInfoController : MonoBehaviour
{
    [SerializeField]
    private GameObject tierContainer;
    [SerializeField]
    private GameObject rewardRowPrefab;
    [SerializeField]
    private Transform popupTransform;
    [SerializeField]
    private UnityEngine.UI.ScrollRect scrollRect;
    [SerializeField]
    private UnityEngine.UI.Image backgroundImage;

    private void Start()
    {
        InitTable();
    }

    private void Update()
    {
        
    }

    public void InitTable()
    {
        // The tiers are reversed in place, and the same array is reversed back after the loop, so
        // its original order is restored.
        CampaignCollectableTier[] tiers = Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign().GetCollectableTiers();
        
        System.Array.Reverse(tiers);
        float adjustAmount = 0;

        for (int i = 0; i < tiers.Length; i++)
        {
            CampaignCollectableTier tier = tiers[i];
            CampaignCollectableTier previousTier = null;

            if (i > 0)
                previousTier = tiers[i - 1];

            // Each row's upper bound is one less than the amount of the row before it. The first
            // row has no upper bound. For example, amounts [5, 10, 20] reverse to [20, 10, 5],
            // which gives the rows 20+, 10–19 and 5–9.
            int? tierMax = null;
            if (previousTier != null)
                tierMax = previousTier.collectableAmount - 1;

            InstantiateRewardRow(tier.collectableAmount, tierMax, tier.hintReward);
            adjustAmount += GetRowHeight();
        }

        // If the cell height is 100 and there are 8 tiers, the total is 800. The popup then grows
        // by 550 (the 5.5-row cap) and the container by the full 800, so the extra rows scroll.
        AdjustHeight(popupTransform, adjustAmount);
        AdjustHeight(tierContainer.transform, adjustAmount, false);

        popupTransform.localPosition = Vector3.zero;

        System.Array.Reverse(tiers);
        // A normalized y of 1 puts the scroll view at its top.
        scrollRect.normalizedPosition = new Vector2(0, 1f);
    }

    private void InstantiateRewardRow(int tierMin, int? tierMax, int hintsAmount)
    {
        GameObject clone = Instantiate(rewardRowPrefab, tierContainer.transform);
        CampaignRewardRowController controller = clone.GetComponent<CampaignRewardRowController>();
        // The row takes the background image's colour.
        controller.Init(tierMin, tierMax, hintsAmount, backgroundImage.color);
    }

    /// <summary>
    /// Adds the amount to the RectTransform's current sizeDelta.y. The transform parameter hides
    /// the component's own transform.
    /// </summary>
    private void AdjustHeight(Transform transform, float amount, bool isMainLayout = true)
    {
        if(isMainLayout)
        {
            var sizeToFit = GetRowHeight() * 5.5f;
            if (amount > sizeToFit)
                amount = sizeToFit;
        }
     
        var originalSize = (transform as RectTransform).sizeDelta;
        var newSize = new Vector2(originalSize.x, originalSize.y + amount);
        (transform as RectTransform).sizeDelta = newSize;
    }

    private float GetRowHeight()
    {
        // Row height is the cell height of the GridLayoutGroup on tierContainer, which must have
        // that component.
        return tierContainer.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize.y;
    }
}
