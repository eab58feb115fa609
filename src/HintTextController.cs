/*
 * Keeps the hint button's label and colors in step with the player's state. The label shows the
 * show-solution text when the answer controller allows it, the hint balance when hints remain, and
 * otherwise a prompt to get more. Colors come from the CampaignImageModifier on the hint and store
 * button images and are refreshed whenever the DataHolder reports a campaign swap. UpdateHintText
 * reads those colors, sets the label, then asks the resize controller to fit the button.
 */
using Syreza;
using System;
using UnityEngine;
using UnityEngine.UI;

public class HintTextController : HintAmountController 
{
    public WB2AnswerController answerController;
    public Image hintButtonImage;
    public Image storeButtonImage;
    private Color hintColor;
    private Color showSolutionColor;
    public Image button;
    public HintButtonResizeController resizeController;
    [SerializeField]
    private Image salesButtonBackground;
    private bool hasSetDefaultColors;

    protected override void Start()
    {
        base.Start();
        // Reads the campaign colors once before subscribing, so the colors are set before any swap
        // event fires.
        OnCampaignSwapped();
        Fenlera.Singleton<DataHolder>.Instance.OnCampaignSwapped += OnCampaignSwapped;
    }

    private void OnDestroy()
    {
        // Unsubscribes only while the DataHolder singleton reports itself alive, undoing the
        // subscription made in Start.
        if (Fenlera.Singleton<DataHolder>.IsAlive()) Fenlera.Singleton<DataHolder>.Instance.OnCampaignSwapped -= OnCampaignSwapped;
    }

    public void OnCampaignSwapped()
    {
        Color hintButtonColor = this.hintButtonImage.GetComponent<CampaignImageModifier>().TryGetModifierColor();
        Color storeButtonColor = this.storeButtonImage.GetComponent<CampaignImageModifier>().TryGetModifierColor();
        DataContainer activeCampaign = Fenlera.Singleton<DataHolder>.Instance.ActiveCampaign;
        // Without an active campaign the stored colors stay as they were, yet the flag below is
        // still set, so UpdateHintText will not call this again.
        if (activeCampaign != null)
        {
            this.hintColor = hintButtonColor;
            this.showSolutionColor = storeButtonColor;
        }
        this.hasSetDefaultColors = true;
    }

    public override void UpdateHintText()
    {
        if (!this.hasSetDefaultColors)
        {
            this.OnCampaignSwapped();
        }
        // While a purchase is pending, the label and colors are left untouched.
        if (IAPOverlayController.isWaitingForPurchase)
        {
            return;
        }
        int balance = Fenlera.Singleton<MasterCommanderBase>.Instance.HintsManager.HintBalance();
        if (this.answerController != null && this.answerController.CanShowSolution())
        {
            // In the show-solution state the two colors swap: the button takes the store color and
            // the sales background takes the hint color. This null check on button also decides
            // whether salesButtonBackground is touched.
            if (this.button != null)
            {
                this.button.color = this.showSolutionColor;
                this.salesButtonBackground.color = this.hintColor;
            }
            this.hintText.ForceSetText(Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("hint_button_show_solution").ToUpper());
        }
        else if (balance > 0)
        {
            if (this.button != null)
            {
                this.button.color = this.hintColor;
                this.salesButtonBackground.color = this.showSolutionColor;
            }
            // The balance replaces every "%d" in the template, so a balance of 3 turns "%d" into
            // "3".
            this.hintText.ForceSetText(Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("hint_n").Replace("%d", string.Empty + balance));
        }
        else
        {
            if (this.button != null)
            {
                this.button.color = this.hintColor;
                this.salesButtonBackground.color = this.showSolutionColor;
            }
            this.hintText.ForceSetText(Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("store_get_more_hints"));
        }
        // Runs after every label change so the button fits the new text.
        this.resizeController.ResizeAndAdjustPosition();
    }

    private void SetColors(Color hintButtonColor, Color salesButtonColor)
    {
        this.button.color = hintButtonColor;
        this.salesButtonBackground.color = salesButtonColor;
    }
}
