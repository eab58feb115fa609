using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves its RectTransform between its full layout (as placed) and a small one: the small size,
/// offset by smallOffset. A duration of 0 jumps straight there.
/// </summary>
public class AnimateTransformController : MonoBehaviour
{
    [SerializeField]
    private Vector2 smallSize;
    [SerializeField]
    private Vector3 smallOffset;

    private bool captured;
    private Vector2 fullSize;
    private Vector3 fullPosition;

    public void AnimateToFull(float duration = 0.3f)
    {
        Capture();
        AnimateTo(fullSize, fullPosition, duration);
    }

    public void AnimateToSmall(float duration = 0.3f)
    {
        Capture();
        AnimateTo(smallSize, fullPosition + smallOffset, duration);
    }

    /// <summary>
    /// The full layout is read on first use, before anything has moved it.
    /// </summary>
    private void Capture()
    {
        if (captured) return;
        RectTransform rect = (RectTransform)transform;
        fullSize = rect.sizeDelta;
        fullPosition = rect.localPosition;
        captured = true;
    }

    private void AnimateTo(Vector2 size, Vector3 position, float duration)
    {
        RectTransform rect = (RectTransform)transform;
        rect.DOKill();
        if (duration == 0)
        {
            rect.sizeDelta = size;
            rect.localPosition = position;
            return;
        }
        rect.DOSizeDelta(size, duration).SetEase(Ease.InOutCubic);
        rect.DOLocalMove(position, duration).SetEase(Ease.InOutCubic);
    }
}
