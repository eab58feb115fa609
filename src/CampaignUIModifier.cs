/*
 * Base for components that restyle one UI element per campaign. Subclasses capture defaults in
 * Init, apply data in TrySwap and revert in Clear. Enabling applies the data at once and
 * subscribes TrySwap to DataHolder's swap event. Disabling or destroying unsubscribes while the
 * holder is alive. SetForcedData stores data that subclasses read instead of the active campaign,
 * then reapplies.
 */
using DG.Tweening;
using Fenlera;
using UnityEngine;

public abstract class CampaignUIModifier : MonoBehaviour
{
    [SerializeField] protected string uiKey;
    protected DataContainer data;

    protected abstract void Init();
    protected abstract void TrySwap();
    protected abstract void Clear();

    private void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
        TrySwap();
        DataHolder.Instance.OnCampaignSwapped += TrySwap;
    }

    private void OnDisable()
    {
        if(DataHolder.IsAlive())DataHolder.Instance.OnCampaignSwapped -= TrySwap;
    }

    protected DataContainer GetActiveCampaign()
    {
        var data = DataHolder.Instance.ActiveCampaign;
        if (data == null)
        {
            // Reverting to defaults here means callers that get null only need to return.
            Clear();
        }

        return data;
    }

    private void OnDestroy()
    {
        // Stops DOTween tweens on this transform without jumping them to their end.
        transform.DOKill(false);
        if(DataHolder.IsAlive())DataHolder.Instance.OnCampaignSwapped -= TrySwap;
    }

    public string GetKey()
    {
        return uiKey;
    }

    public void SetForcedData(DataContainer data)
    {
        this.data = data;
        TrySwap();
    }

    protected DataContainer GetForcedData()
    {
        return data;
    }
}
