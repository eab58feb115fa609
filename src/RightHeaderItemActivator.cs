/*
 * Slides a header item along its local X axis inside its parent, using a sine-eased tween that
 * lasts 0.3 seconds by default. It applies any given delay and runs the callback when the tween
 * completes.
 */
using UnityEngine;
using DG.Tweening;
using Fenlera;

public class RightHeaderItemActivator : CustomActivator {

    private float parentWidth;
    [SerializeField] float duration = 0.3f;

	void Start () {
       // The parent width is read once in Start, so later parent resizes are not picked up.
       parentWidth = ((RectTransform)transform.parent).GetRealSizeForRectTransform().x;	
	}

    public override void Hide(float? delay, System.Action callback)
    {
        RectTransform rectTransf = (RectTransform)transform;
        float currentWidth = rectTransf.sizeDelta.x;
        // Hide moves the item to the parent width plus its own width. For example, 400 + 80 = 480,
        // one item width further right than the shown position of 400.
        Tween t = rectTransf.DOLocalMoveX(parentWidth + currentWidth, duration).SetEase(Ease.InOutSine);
        if(delay != null)
        {
            t.SetDelay((float) delay);
        }
        t.OnComplete(()=>{
            if(callback != null)
            {
                callback();
            }    
        });
    }

    public override void Show(float? delay, System.Action callback)
    {
        RectTransform rectTransf = (RectTransform)transform;
        Tween t = rectTransf.DOLocalMoveX(parentWidth, duration).SetEase(Ease.InOutSine);
        if(delay != null)
        {
            t.SetDelay((float)delay);
        }
        t.OnComplete(()=>{
            if(callback != null)
            {
                callback();
            }    
        });
    }
}
