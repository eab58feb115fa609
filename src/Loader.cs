/*
 * Spins this object endlessly while enabled, one turn per 1.8 seconds, and kills the tween on
 * disable.
 */
using UnityEngine;
using DG.Tweening;

public class Loader : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
		
    }

    void OnEnable()
    {
        transform.DORotate(new Vector3(0, 0, -360), 1.8f, RotateMode.WorldAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
    }

    void OnDisable()
    {
        transform.DOKill(false);
    }

}
