/*
 * Pops an element in by scaling it from zero and shrinks it out before deactivating it.
 */
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class InfoTextActivator : CustomActivator {
    [SerializeField] [Tooltip("How long should the scale anim take?")] private float scaleDuration = 0.3f;
    float scaleDownDuration = 0.25f;

    void Awake () {
        transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// delay must be non-null, since .Value is read. The object is deactivated when its scale
    /// reaches 0, before the callback runs.
    /// </summary>
    public override void Hide(float? delay, System.Action callback)
    {
        transform.DOScale(0, scaleDownDuration).SetDelay(delay.Value).OnComplete(() =>
            {
                gameObject.SetActive(false);
                if (callback != null) { callback(); }
            });
    }

    public override void Show(float? delay, System.Action callback)
    {
        // OutBack overshoots past 1 before settling; isActive is set only when the pop finishes.
        transform.DOScale(1, scaleDuration).SetEase(Ease.OutBack).SetDelay(delay.Value).OnComplete(() =>
            {
                isActive = true;
                if (callback != null) { callback(); }
            });
    }
}
