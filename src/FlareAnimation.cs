/*
 * Spins this object a full turn about Z every 15 seconds, endlessly and at constant speed.
 */
using UnityEngine;
using DG.Tweening;

public class FlareAnimation : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        transform.DORotate(new Vector3(0, 0, 360), 15f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
    }
}
