using Syreza;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's button for another game, with its title: pressing it marks that game as pressed (so it is not
/// offered again), opens the game or its store page, and offers the next game.
/// </summary>
public class CrossPromoButton : MonoBehaviour
{
    private CrossPromoItem item;

    public void Init(CrossPromoItem item)
    {
        this.item = item;
        Text title = GetComponentInChildren<Text>();
        if (title != null) title.text = item.GetTitle();
        Button button = GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnPressed);
    }

    private void OnPressed()
    {
        CrossPromoManager.Instance.SetPlayerHasPressedXPromo(item);
        CrossPromoManager.Instance.OpenAppOrRedirectToAppStore(item);
        CrossPromoManager.Instance.TryShowCrossPromotion();
    }
}
