/*
 * Forces the attached background gradient's two colors to yellow and red when the component
 * starts.
 */
using UnityEngine;

public class CampaignBackgroundBottonController : MonoBehaviour
{
    public BackgroundVerticalGradient backgroundGradient;

    void Start()
    {
        backgroundGradient.ForceSetColors(Color.yellow, Color.red);
    }

    void Update()
    {
    }
}
