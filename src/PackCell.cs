using System;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pack in a rank row: its category icon and name, a tick once solved, and a click that reports
/// the pack's index in the rank. Pooled, so Init sets everything again.
/// </summary>
public class PackCell : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image solvedIcon;

    public void Init(Pack pack, int index, Action<int> onClick, DataContainer data)
    {
        nameText.text = pack.GetTidyPackName().ToUpper();
        icon.sprite = Singleton<IconsManager>.Instance.GetIconForCategory(pack.name);
        solvedIcon.enabled = data.GetProgressManager().GetStateForPack(pack) == ProgressManager.ProgressState.Completed;

        Button button = GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => onClick(index));
    }

    public void AnimateComplete()
    {
        solvedIcon.enabled = true;
        solvedIcon.transform.localScale = Vector3.zero;
        solvedIcon.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Hides the cell until AnimateUnlock pops it in.
    /// </summary>
    public void PrepareUnlock()
    {
        transform.localScale = Vector3.zero;
    }

    public void AnimateUnlock()
    {
        transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }
}
