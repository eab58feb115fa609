using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pops the sales text in from zero scale, and shrinks it away and deactivates it on the way out.
/// </summary>
public class SalesTextAnimateInController : MonoBehaviour
{
    [SerializeField]
    private float duration = 0.3f;

    public void AnimateIn()
    {
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, duration).SetEase(Ease.OutBack);
    }

    public void AnimateOut()
    {
        transform.DOKill();
        transform.DOScale(0f, duration).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
    }
}
