/*
 * Spawns a set number of particle prefabs at random spots inside its own rect. It keeps every
 * CampaignImageModifier below it supplied with the active or next seasonal campaign. That data is
 * pushed again on enable, on a language change and whenever a modal is hidden.
 */
using UnityEngine;


using Syreza;
using Fenlera;

public class CampaignParticles : MonoBehaviour
{
    [SerializeField]
    private GameObject particlePrefab;

    [SerializeField]
    private int numParticles = 10;

    void Start()
    {
        for (int i = 0; i < numParticles; i++)
        {
            AddParticle();
        }

        SetDataOnParticles();

        MasterCommanderBase.Instance.Localization.LocalizationChanged += OnLanguageChanged;
        NavigationManager.Instance.OnModalHidden += ModalHidden;
    }

    void OnDestroy()
    {
        // The IsAlive guards skip the unsubscribe when a singleton is already gone.
        if (MasterCommanderBase.IsAlive()) MasterCommanderBase.Instance.Localization.LocalizationChanged -= OnLanguageChanged;
        if (NavigationManager.IsAlive()) NavigationManager.Instance.OnModalHidden -= ModalHidden;
    }

    void OnEnable()
    {
        SetDataOnParticles();
    }

    void OnLanguageChanged(Language lang)
    {
        SetDataOnParticles();
    }

    void ModalHidden(ViewController viewController)
    {
        SetDataOnParticles();
    }

    void AddParticle()
    {
        RectTransform rectTransform = (RectTransform)transform;

        GameObject particleGameObject = Instantiate(particlePrefab);
        particleGameObject.transform.SetParent(transform, true);
        // X stays 20 units clear of both sides, while Y runs from 10 up to the full height.
        particleGameObject.transform.localPosition = new Vector2(UnityEngine.Random.Range(20f, rectTransform.GetRealSizeForRectTransform().x - 20f), 
                                                                 UnityEngine.Random.Range(10f, rectTransform.GetRealSizeForRectTransform().y));
    }

    void SetDataOnParticles()
    {
        foreach (var item in transform.GetComponentsInChildren<CampaignImageModifier>())
        {
            if (item != null)
            {
                item.SetForcedData(DataHolder.Instance.GetActiveorNextSeasonalCampaign());
            }
        }
    }
}
