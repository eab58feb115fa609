/*
 * On each campaign swap, hides the hintometer and its background and shrinks this object when the
 * active campaign is not the main one, or grows it and shows both otherwise. Nothing is applied at
 * Start.
 */
using UnityEngine;

public class HintometerHideController : MonoBehaviour
{

    private AnimateTransformController transformAnimator;
    public GameObject hintometer;
    public GameObject hintometerBackground;

    // Use this for initialization
    void Start()
    {
        transformAnimator = GetComponent<AnimateTransformController>();
        DataHolder.Instance.OnCampaignSwapped += SetHintometerVisibility;
    }

    void OnDestroy()
    {
        // Instance is touched only when DataHolder reports it is alive.
        if (DataHolder.IsAlive()) DataHolder.Instance.OnCampaignSwapped -= SetHintometerVisibility;
    }

    void SetHintometerVisibility()
    {
        if (!DataHolder.Instance.ActiveCampaign.IsMain())
        {
            hintometer.SetActive(false);
            hintometerBackground.SetActive(false);
            transformAnimator.AnimateToSmall();
        }
        else
        {
            transformAnimator.AnimateToFull();
            hintometer.SetActive(true);
            hintometerBackground.SetActive(true);
        }
    }
}
