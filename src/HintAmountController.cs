using Fenlera;
using Syreza;
using UnityEngine;

/// <summary>
/// Shows the player's hint balance in hintText; subclasses choose the wording in UpdateHintText.
/// </summary>
public class HintAmountController : MonoBehaviour
{
    [SerializeField]
    protected WBText hintText;

    protected virtual void Start()
    {
        UpdateHintText();
    }

    public virtual void UpdateHintText()
    {
        hintText.ForceSetText(Singleton<MasterCommanderBase>.Instance.HintsManager.HintBalance().ToString());
    }
}
