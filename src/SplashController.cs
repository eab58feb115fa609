/*
 * Slides the splash left by the width of its parent and destroys it when the 0.75 s animation
 * ends. While it moves, the main camera's CameraController is asked for updates under the "splash"
 * key, and that request is released on completion.
 */
using System;
using DG.Tweening;
using Fenlera;
using Fenlera.MobileInput;
using Spitfire;
using UnityEngine;
using UnityEngine.UI;

public class SplashController : Fenlera.SplashControllerBase
{
    public override void HideSplash()
    {
        CameraController CC = Camera.main.GetComponent<CameraController>();
        CC.NeedUpdates("splash");
        RectTransform splashParentRectTransform = this.splash.transform.parent as RectTransform;
        // The width is scaled by the parent's local scale so the move covers the whole visible
        // width.
        float animationWidth = splashParentRectTransform.GetRealSizeForRectTransform().x * splashParentRectTransform.localScale.x;

        this.splash.transform.DOMoveX(this.splash.transform.position.x - animationWidth, 0.75f, false).SetEase(Ease.InOutSine).OnComplete(delegate
        {
            UnityEngine.Object.Destroy(this.splash.gameObject);
            CC.NoUpdates("splash");
        });
    }
}
