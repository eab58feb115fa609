using DG.Tweening;
using UnityEngine;

/// <summary>
/// The game screen's share button: shown or hidden as a whole, with a turning flare behind it.
/// </summary>
public class ShareButtonController : MonoBehaviour
{
    [SerializeField]
    private GameObject flare;

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    /// <summary>
    /// On: the flare turns one full circle every 20 s until switched off.
    /// </summary>
    public void AnimateFlare(bool animate)
    {
        flare.transform.DOKill();
        flare.SetActive(animate);
        if (animate)
        {
            flare.transform.DORotate(new Vector3(0f, 0f, 360f), 20f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        }
    }
}
