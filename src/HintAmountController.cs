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

    private int shownBalance = -1;

    protected virtual void Start()
    {
        UpdateHintText();
    }

    /// <summary>Follows the balance as the server's answers, purchases and rewards change it.</summary>
    void Update()
    {
        int balance = Singleton<MasterCommanderBase>.Instance.HintsManager.HintBalance();
        if (balance != shownBalance)
        {
            shownBalance = balance;
            UpdateHintText();
        }
    }

    public virtual void UpdateHintText()
    {
        hintText.ForceSetText(Singleton<MasterCommanderBase>.Instance.HintsManager.HintBalance().ToString());
    }
}
