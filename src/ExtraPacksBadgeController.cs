/*
 * Shows the number of owned extra packs on a badge and hides the badge when the count is zero. The
 * count is refreshed at start, on enable and each time the extra pack manager raises
 * ExtraPacksLoaded.
 */
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class ExtraPacksBadgeController : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private GameObject badge;

    void Start()
    {
        this.ExtraPacksLoaded();
        Singleton<Syreza.MasterCommanderBase>.Instance.ExtraPackManager.ExtraPacksLoaded += this.ExtraPacksLoaded;
    }

    void OnEnable()
    {
        this.ExtraPacksLoaded();
    }

    void ExtraPacksLoaded()
    {
        int n = Singleton<Syreza.MasterCommanderBase>.Instance.ExtraPackManager.GetNumberOfPacks(ExtraPackManager.ExtraPacksList.Owned);
        // Concatenating with string.Empty turns the count into its decimal text.
        this.text.text = string.Empty + n;
        this.badge.SetActive(n > 0);
    }
}
