/*
 * Shows one letter on a tile and animates it with DOTween between three states: a pulsing
 * highlight when current, a fade to the default color when waiting, and a delayed tick sprite when
 * completed. Bob plays a squash punch that cannot overlap itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WordNumberTile : MonoBehaviour
{
    public Text text;
    [HideInInspector] public string letter;
    bool isBobbing = false;

    public enum State { Completed, Current, Waiting }

    public Color defaultColor, highlightedColor;
    public Sprite circle, tick;

    Image image;
    float pulseDuration = 0.3f;

    void Awake()
    {
        image = GetComponent<Image>();
    }

    public void ShowLetter(bool show)
    {
        text.text = letter;
        text.gameObject.SetActive(show);
    }

    public void SetState(State state)
    {
        if (state == State.Current) {
            image.sprite = circle;
            text.gameObject.SetActive(true);
            HighlightEnable();
        }
        if (state == State.Completed) {
            // The call is delayed by 0.35 seconds and found by method name as a string, so
            // renaming SetCompleted breaks it without a compile error.
            Invoke("SetCompleted", 0.35f);
        }
        if (state == State.Waiting) {
            text.gameObject.SetActive(true);
            image.sprite = circle;
            HighlightDisable();
        }
    }

    void SetCompleted()
    {
        text.gameObject.SetActive(false);
        // The punch plays only on the first switch to the tick, so repeated Completed calls don't
        // replay it.
        if (image.sprite != tick) {

            image.transform.DOPunchScale(new Vector3(0.23f, 0.23f, 0.23f), 0.25f, 2, 1f);
        }
        image.sprite = tick;
    }

    void HighlightEnable()
    {
        image.sprite = circle;
        Sequence pulseSequence = DOTween.Sequence();
        // Four 0.3-second steps take 1.2 seconds in all and end on highlightedColor.
        pulseSequence.Append(image.DOColor(Color.white, pulseDuration))
            .Append(image.DOColor(highlightedColor, pulseDuration))
            .Append(image.DOColor(Color.white, pulseDuration))
            .Append(image.DOColor(highlightedColor, pulseDuration));
    }

    void HighlightDisable()
    {
        GetComponent<Image>().DOColor(defaultColor, pulseDuration);
    }

    public void Bob()
    {
        if (!isBobbing) {
            // isBobbing stays true until ResetScale runs, so calls during the 0.25-second punch
            // are ignored.
            transform.DOPunchScale(new Vector3(-0.2f, -0.2f, -0.2f), 0.25f, 4, .5f).OnComplete(ResetScale);
        }
        isBobbing = true;
    }

    void ResetScale()
    {
        // A zero duration snaps the scale straight back to 1.
        transform.DOScale(new Vector3(1, 1, 1), 0f);
        isBobbing = false;

    }
}
