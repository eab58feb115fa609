/*
 * Animates one decorative particle image. After a random delay it fades in at a jittered spot near
 * its saved start position, flies outward along a random tilt while its X scale pulses, then fades
 * out. It then reschedules itself 1 to 6 s later. The start position is captured 0.25 s after
 * Start, before the first flight, which begins at 0.5 s or later.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Syreza;

public class CampaignParticle : MonoBehaviour
{
    private Vector2 startPosition;
    private Image image;

    void Start()
    {
        image = GetComponent<Image>();
        image.enabled = false;

        Invoke("SaveStartPos", 0.25f);

        Invoke("StartMovement", UnityEngine.Random.Range(0.5f, 3f));
    }

    void SaveStartPos()
    {
        startPosition = transform.localPosition;
    }

    void OnEnable()
    {
        // OnDisable kills the transform tweens, so this restarts the loop on re-enable. The image
        // check skips particles whose first flight has not started yet.
        if(image != null && image.enabled == true && DOTween.IsTweening(transform) == false)
            StartMovement();
    }

    void OnDisable()
    {
        transform.DOKill();
    }

    void StartMovement()
    {
        image.enabled = true;

        transform.DOKill();

        image.DOFade(1.0f, 0.25f);

        transform.localScale = Vector2.one * UnityEngine.Random.Range(1.0f, 1.8f);
        transform.DOScaleX(0.2f, UnityEngine.Random.Range(0.25f, 0.35f))
                 .SetEase(Ease.InOutQuad)
                 .SetLoops(10000, LoopType.Yoyo);

        int startMovementSize = 40;
        // The start point is jittered by up to 40 units on each axis around the saved position.
        Vector3 startMovementPosition = startPosition + new Vector2(UnityEngine.Random.Range(-startMovementSize, startMovementSize),
                                                                  UnityEngine.Random.Range(-startMovementSize, startMovementSize));

        transform.localPosition = startMovementPosition;

        // Integer Random.Range excludes its upper bound, so the tilt is -45 to 44 degrees and the
        // distance is 40 to 64. For example, a distance of 50 with a factor of 0.1 gives a 5 s
        // flight.
        float rotation = -45 + UnityEngine.Random.Range(0, 90);
        float distanceFromCenter = UnityEngine.Random.Range(40, 65);

        float duration = distanceFromCenter * UnityEngine.Random.Range(0.08f, 0.16f);

        Quaternion quaternion = new Quaternion();
        quaternion.eulerAngles = new Vector3(0, 0, rotation);

        transform.rotation = quaternion;

        Vector2 finalPosition = Vector2.up.Rotate(rotation);
        finalPosition.Scale(new Vector2(distanceFromCenter, distanceFromCenter));

        float finalX = finalPosition.x  + startMovementPosition.x;
        // X eases in and Y eases out over the same duration, so the path curves rather than
        // running straight.
        transform.DOLocalMoveX(finalX, duration, false)
                 .SetEase(Ease.InSine);

        transform.DOLocalMoveY(finalPosition.y + startMovementPosition.y, duration, false)
                 .SetEase(Ease.OutSine)
                 .OnComplete(() => image.DOFade(0.0f, 0.5f)
                                        .OnComplete(() => Invoke("StartMovement", UnityEngine.Random.Range(1.0f, 6.0f))));
    }
}
