/*
 * Drives a staggered scale-in and scale-out of a set of rank transforms, plus image alpha fades,
 * for a panel shown and hidden through the Fenlera.CustomActivator Show/Hide overrides. Each
 * override starts one coroutine for the scaling and runs the fades itself in parallel. Show marks
 * the activator active and Hide deactivates the GameObject, each only after its coroutine's last
 * wait, and only then invokes the callback.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CampaignPushActivator : Fenlera.CustomActivator
{
    /// <summary>
    /// Every entry must be a RectTransform, because both coroutines cast it with as and then read
    /// its pivot.
    /// </summary>
    [SerializeField]
    private Transform[] transforms;
    [SerializeField]
    private UnityEngine.UI.Image[] imagesToFade;

    public override void Hide(float? delay, System.Action callback)
    {
        base.StartCoroutine(HideRanksDown(callback));

        foreach (var image in imagesToFade)
        {
            // Fades over 0.25s, starting at the same moment as the first scale-out tween.
            image.DOFade(0, 0.25f);
        }
    }

    public override void Show(float? delay, System.Action callback)
    {
        base.StartCoroutine(ShowRanksDown(callback));

        foreach (var image in imagesToFade)
        {
            // Alpha is forced to zero first, so the fade-in always runs from transparent, whatever
            // state a previous Hide left.
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
            // The 0.4s delay makes the fade run from 0.4s to 0.75s, overlapping the ranks scaling
            // in after the coroutine's 0.25s wait.
            image.DOFade(1, 0.35f).SetDelay(0.4f);
        }
    }

    private IEnumerator ShowRanksDown(System.Action callback)
    {
        // With N transforms, the show sequence takes 0.25 + 0.1N + 0.5 seconds before the
        // callback, for example 1.05s for three ranks.
        yield return new WaitForSeconds(0.25f);

        transform.position = new Vector2(0, 0);

        foreach (var t in transforms){
            t.localScale = Vector3.zero;
            var rect = t as RectTransform;
            // The pivot's y is set to 1 while x is kept, so each rank grows from its top edge.
            rect.SetPivot(new Vector2(rect.pivot.x, 1));
        }

        foreach(var t in transforms)
        {
            t.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack).easeOvershootOrAmplitude = 1.25f;
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.5f);

        isActive = true;

        if(callback != null)
            callback();
    }

    private IEnumerator HideRanksDown(System.Action callback)
    {
        foreach(var t in transforms)
        {
            var rect = t as RectTransform;
            // The pivot's y is set to 0, so ranks shrink toward their bottom edge.
            rect.SetPivot(new Vector2(rect.pivot.x, 0));
        }

        foreach (var t in transforms)
        {
            t.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).easeOvershootOrAmplitude = 1.06f;
            yield return new WaitForSeconds(0.1f);
        }

        // This 0.5s wait is longer than the 0.25s tween, so the last rank has finished shrinking
        // before the object is deactivated.
        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);

        if(callback != null)
            callback();

    }
}
