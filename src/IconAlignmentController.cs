/*
 * Keeps an icon just left of a text every frame, estimating the text width from its length and
 * best-fit font scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconAlignmentController : MonoBehaviour {

    public Text alignText;
    private RectTransform rectTransform;
    private Vector2 origLocalPos;

    void Start () {
        rectTransform = transform as RectTransform;
        origLocalPos = rectTransform.localPosition;
    }

    void Update() {
        // Allows 10 units per character, scaled by the ratio, plus half the icon width.
        rectTransform.localPosition = new Vector2(alignText.rectTransform.localPosition.x - (alignText.text.Length * 10 * GetResizedTextRatio()) - rectTransform.sizeDelta.x / 2,
            rectTransform.localPosition.y);
        // Clamps the icon so it never sits more than a quarter of its width left of its starting
        // x.
        if(rectTransform.localPosition.x < origLocalPos.x - rectTransform.sizeDelta.x / 4) {
                rectTransform.localPosition = new Vector2(origLocalPos.x - rectTransform.sizeDelta.x / 4, rectTransform.localPosition.y);
        } 
    }

    float GetResizedTextRatio() {
        return (float)alignText.cachedTextGenerator.fontSizeUsedForBestFit / alignText.font.fontSize;
    }
}
