using DG.Tweening;
using UnityEngine;

/// <summary>
/// The level-complete brain: StartAnimation makes it swell and settle back (a punch of its scale);
/// ResetAnimation stops that and returns it to its resting scale. Its position is left to the
/// caller's own tweens.
/// </summary>
public class BrainGrowthAnimation : MonoBehaviour
{
    [SerializeField]
    private float growth = 0.25f;
    [SerializeField]
    private float duration = 1f;

    private Vector3 restScale = Vector3.one;
    private Tween growTween;

    void Awake()
    {
        restScale = transform.localScale;
    }

    public void StartAnimation()
    {
        ResetAnimation();
        growTween = transform.DOPunchScale(restScale * growth, duration, 4, 0.5f);
    }

    public void ResetAnimation()
    {
        growTween.Kill();
        growTween = null;
        transform.localScale = restScale;
    }
}
