using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One toast message: slides from where it was spawned to the target, stays a while, slides back
/// and destroys itself.
/// </summary>
public class ToastController : MonoBehaviour
{
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private float moveDuration = 0.3f;
    [SerializeField]
    private float holdDuration = 2f;

    public void Show(string message, Vector3 target)
    {
        messageText.text = message;
        StartCoroutine(Animate(target));
    }

    private IEnumerator Animate(Vector3 target)
    {
        Vector3 start = transform.localPosition;
        yield return transform.DOLocalMove(target, moveDuration).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(holdDuration);
        yield return transform.DOLocalMove(start, moveDuration).SetEase(Ease.InCubic).WaitForCompletion();
        Destroy(gameObject);
    }
}
