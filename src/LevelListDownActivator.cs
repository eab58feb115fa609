/*
 * Slides a level list panel down out of view on Hide, or down into view on Show. Preview images,
 * the header row and a background image each animate on their own offsets. The travel distance and
 * duration come from the parent's scaled height. The header cell and level cells are found among
 * the scroll rect's active content children. Both methods return at once while the tweens and
 * coroutines run.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class LevelListDownActivator : CustomActivator {
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Image image;
    private RectTransform panel;

    void Awake () {
        panel = transform as RectTransform;
    }

    public override void Hide(float? delay, System.Action callback)
    {
        // The distance is the parent's height times its y scale, or the panel's own height without
        // a parent. Duration is 0.00035 s per unit, so 2000 gives 0.7 s.
        float distance = panel.sizeDelta.y;
        if (transform.parent != null) {
            distance = (transform.parent as RectTransform).sizeDelta.y * transform.parent.localScale.y;
        }
        float scaledDuration = distance * 0.00035f;
        float fromY = 0f;
        // Snaps the panel to world (0, 0), x included, before sliding, so the slide starts there
        // whatever the earlier position.
        transform.position = new Vector2(0, fromY);
        float toY = -distance;
        // InBack with overshoot 0.5 lifts the panel slightly before it drops; isActive clears only
        // when the move ends.
        transform.DOMove(new Vector2(0, toY), scaledDuration).SetDelay(0.01f).SetEase(Ease.InBack).OnComplete(() =>
            {
                isActive = false;
                if (callback != null) { callback(); }
            }).easeOvershootOrAmplitude = 0.5f;

        //Hide preview images
        StartCoroutine(HidePreviews(0.01f));

        //Hide header row
        LevelListHeaderCell cell = GetLevelListHeaderCell();
        // No header cell is active when it is scrolled away or recycled; there is none to animate.
        if (cell != null) {
            cell.AnimateOut(0.06f);
        }

        image.DOFade(0, 0.2f);
    }

    public override void Show(float? delay, System.Action callback)
    {
        float distance = panel.sizeDelta.y;
        if (transform.parent != null) {
            distance = (transform.parent as RectTransform).sizeDelta.y * transform.parent.localScale.y;
        }
        float scaledDuration = distance * 0.00035f;
        float fromY = distance;
        // The panel starts one distance above and falls to 0 after 0.35 s. Previews grow at 0.5 s
        // plus a frame, the header enters at 0.4 s and the image fades to 0.14 at 0.5 s.
        transform.position = new Vector2(0, fromY);
        float toY = 0;
        transform.DOMove(new Vector2(0, toY), scaledDuration).SetDelay(0.35f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                isActive = true;
                if (callback != null) { callback(); }
            }).easeOvershootOrAmplitude = 0.5f;

        //Show preview images
        StartCoroutine(ShowPreviews(0.5f));

        //Show header row
        LevelListHeaderCell cell = GetLevelListHeaderCell();
        if (cell != null) {
            cell.AnimateIn(0.4f);
        }

        image.DOFade(0.14f, 0.2f).SetDelay(0.5f);
    }

    /// <summary>
    /// Shrinks the visible previews a frame after Show. It collects the cells again after the wait,
    /// so cells activated in between also grow.
    /// </summary>
    IEnumerator ShowPreviews(float delay) {
        yield return null;
        List<LevelCell> cells = GetActiveLevelCells();
        foreach (LevelCell cell in cells){
            cell.preview.gameObject.transform.localScale = Vector2.zero;
        }
        yield return new WaitForSeconds(delay);
        cells = GetActiveLevelCells();
        foreach (LevelCell cell in cells){
            cell.preview.gameObject.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        }
    }

    IEnumerator HidePreviews(float delay) {
        yield return new WaitForSeconds(delay);
        List<LevelCell> cells = GetActiveLevelCells();
        foreach (LevelCell cell in cells){
            cell.preview.gameObject.transform.DOScale(0, 0.2f).SetEase(Ease.InBack);
        }
    }

    /// <summary>
    /// Returns the first active content child that has a LevelListHeaderCell, or null when none is
    /// active.
    /// </summary>
    LevelListHeaderCell GetLevelListHeaderCell() {
        foreach (Transform child in scrollRect.content)
        {
            if (child.GetComponent<LevelListHeaderCell>() != null && child.gameObject.activeSelf == true)
            {
                LevelListHeaderCell cell = child.GetComponent<LevelListHeaderCell>();
                if (cell != null){
                    return cell;
                }
            }
        }
        return null;
    }

    List<LevelCell> GetActiveLevelCells() {
        List<LevelCell> cells = new List<LevelCell>();
        foreach (Transform child in scrollRect.content)
        {
            // Skips the padding and bottom spacer children by name and collects any other active
            // child that has a LevelCell.
            if (child.name != "TopPadding" && child.name != "Bottom" && child.gameObject.activeSelf == true)
            {
                LevelCell cell = child.GetComponent<LevelCell>();
                if (cell != null){
                    cells.Add(cell);
                }
            }
        }
        return cells;
    }
}
