/*
 * Shows the indicator image when any of three checks reports non-production: the Spitfire
 * singleton's production flag, the build environment, or the scene's Adjust component. It never
 * hides the image, and it needs an Adjust object in the scene.
 */
using com.adjust.sdk;
using UnityEngine;
using UnityEngine.UI;

public class StagingIndicatorController : MonoBehaviour
{
    [SerializeField]
    private Image indicatorImage;

    private void Start()
    {
        TryEnableIndicator();
    }
    private void TryEnableIndicator()
    {
        bool isGeniusStaging = !Fenlera.Singleton<Spitfire>.Instance.production;
        bool isBuildEnvironmentStaging = !Syreza.BuildEnvironment.Get_IsProduction();
        bool isAdjustEnvironmentStaging = FindObjectOfType<Adjust>().environment != AdjustEnvironment.Production;
        if (isGeniusStaging || isBuildEnvironmentStaging || isAdjustEnvironmentStaging)
            indicatorImage.enabled = true;
    }
}
