/*
 * Changes a RectTransform's pivot without moving it on screen by shifting localPosition by the
 * pivot change times the rect size.
 */
using UnityEngine;

public static class RectTransformExt
{
    public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
    {
        if (rectTransform == null) return;
        Vector2 size = rectTransform.rect.size;
        Vector2 deltaPivot = rectTransform.pivot - pivot;
        // E.g. on a 100-wide rect, moving pivot x from 0.5 to 0 gives a delta of 50, so
        // localPosition.x drops by 50.
        Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
        rectTransform.pivot = pivot;
        rectTransform.localPosition -= deltaPosition;
    }
}
