/*
 * A table row for one chapter shows the rank name, the board size and a column of pooled pack
 * cells. It dims itself when the chapter lies beyond the player's current rank. Init binds the
 * cell to a row's chapter each time the table reuses it. The content stays at zero scale until one
 * frame later or until a directional scale animation runs. RankDataSource finds this cell by name
 * to drive the completion and unlock animations. Unlocking pops the cell, sweeps a shader
 * highlight and particles across the name, then reveals the pack cells one by one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;
using Tacticsoft;
using System.Collections;
using System.Collections.Generic;
using Fenlera;

public class RankCell : TableViewCell
{
    [SerializeField]
    private Text name;

    [SerializeField]
    private Text sizeText;

    [SerializeField]
    private Image solvedIcon;

    [SerializeField]
    private RectTransform packCellParent;

    [SerializeField]
    private CanvasGroup canvasGroup;

    public RectTransform content;

    [SerializeField]
    private Material swipeMaterial;

    private Material swipeMaterialInstance;

    [SerializeField]
    private ParticleSystem swipeParticles;

    /// <summary>
    /// Pack cells are keyed by their index in the chapter and kept across rebinds, so a reused row
    /// spawns only the cells it lacks.
    /// </summary>
    private Dictionary<int, PackCell> packCells;

    private int numPackCells;

    private Chapter chapter;

    /// <summary>
    /// Set by Init, this blocks pack taps in production builds; the completion and unlock
    /// animations clear it.
    /// </summary>
    private bool locked;

    private RankDataSource rankDataSource;

    private void Awake()
    {
        packCells = new Dictionary<int, PackCell>();

        // The cell starts hidden, so a freshly spawned cell is not drawn before Init's delayed
        // reveal or an animation sets its scale.
        content.localScale = Vector2.zero;
    }

    public void SetHidden(bool hidden)
    {
        content.localScale = hidden ? Vector2.zero : Vector2.one;
    }

    float GetAnimationDuration()
    {
        // Duration grows with the content's real height: content 1000 units tall gives 0.35
        // seconds in and 0.49 seconds out.
        return content.GetRealSizeForRectTransform().y * 0.00035f;
    }

    public float AnimateTopIn(float delay)
    {
        // This stops a pending SetFullScaleSoon, which would otherwise snap the scale to one over
        // this tween's start. Stopping by name works because Init starts it by name.
        StopCoroutine("SetFullScaleSoon");

        float animationDuration = GetAnimationDuration();

        // With the pivot on the top edge, the content unrolls downward from it; the Bottom
        // variants pivot on the bottom edge and grow upward.
        content.pivot = new Vector2(content.pivot.x, 1);
        content.localScale = new Vector2(1, 0);

        // OutBack with amplitude 0.5 overshoots slightly past full height before it settles. The
        // returned duration does not include the delay.
        content.DOScaleY(1, animationDuration).SetDelay(delay).SetEase(Ease.OutBack).easeOvershootOrAmplitude = 0.5f;

        return animationDuration;
    }

    public float AnimateTopOut(float delay)
    {
        StopCoroutine("SetFullScaleSoon");

        // Out animations last 1.4 times longer and use InBack, so the content swells slightly
        // before it collapses.
        float animationDuration = GetAnimationDuration() * 1.4f;

        content.pivot = new Vector2(content.pivot.x, 1);
        content.localScale = new Vector2(1, 1);
        content.DOScaleY(0, animationDuration).SetDelay(delay).SetEase(Ease.InBack).easeOvershootOrAmplitude = 0.5f;

        return animationDuration;
    }

    public float AnimateBottomIn(float delay)
    {
        StopCoroutine("SetFullScaleSoon");

        float animationDuration = GetAnimationDuration();

        content.pivot = new Vector2(content.pivot.x, 0);
        content.localScale = new Vector2(1, 0);

        content.DOScaleY(1, animationDuration).SetDelay(delay).SetEase(Ease.OutBack).easeOvershootOrAmplitude = 0.5f;

        return animationDuration;
    }

    public float AnimateBottomOut(float delay)
    {
        StopCoroutine("SetFullScaleSoon");

        float animationDuration = GetAnimationDuration() * 1.4f;

        content.pivot = new Vector2(content.pivot.x, 0);
        content.localScale = new Vector2(1, 1);
        content.DOScaleY(0, animationDuration).SetDelay(delay).SetEase(Ease.InBack).easeOvershootOrAmplitude = 0.5f;

        return animationDuration;
    }

	public void Init(RankDataSource rankDataSource, PackCell packCellPrefab, int row)
    {
        this.rankDataSource = rankDataSource;
        // The particles stay off until an unlock swipe turns them on.
        swipeParticles.Stop();
        swipeParticles.gameObject.SetActive(false);

        // The name goes back to the default UI material in case a rebind cut short a swipe that
        // had swapped it.
        name.material = Canvas.GetDefaultCanvasMaterial();
        chapter = rankDataSource.GetData().GetLevelManager().GetChapter(row);
        numPackCells = chapter.PackCount;

        // Set the size of the background container.
        RectTransform parentRectTransform = packCellParent.transform as RectTransform;
        // The background leaves room for one extra pack-cell slot: three packs 100 units tall give
        // a height of 400.
        packCellParent.sizeDelta = new Vector2(parentRectTransform.sizeDelta.x, (1 + numPackCells) * (packCellPrefab.transform as RectTransform).sizeDelta.y);

        // Set the size and position of all pack cells.
        for (int i = 0; i < numPackCells; i++)
        {
            Pack pack = chapter.packs[i];

            PackCell packCell;

            // If the cell has already been created, we don't need to instantiate it again.
            if (packCells.ContainsKey(i))
            {
                packCell = packCells[i];
            }
            else
            {
                // Cells spawn from the shared TableCells pool under the pack parent.
                // RecyclePackCells only deactivates them, so they stay with this cell.
                var packCellObject = PoolManager.Pools["TableCells"].Spawn(packCellPrefab.transform, packCellParent);

                packCell = packCellObject.GetComponent<PackCell>();
                packCells[i] = packCell;
            }

            packCell.gameObject.SetActive(true);
            packCell.Init(pack, i, OnPackClick, rankDataSource.GetData());


            RectTransform packCellRectTransform = packCell.transform as RectTransform;
            packCellRectTransform.localScale = Vector3.one;
            packCellRectTransform.position = Vector2.zero;
            // Cells stack downward from the top: with 100-unit cells, index 2 sits at y = -200.
            packCellRectTransform.localPosition = new Vector2(0, i * -(packCell.transform as RectTransform).sizeDelta.y);
            // Zero horizontal offsets put the cell's left and right edges on its anchors.
            packCellRectTransform.offsetMin = new Vector2(0, packCellRectTransform.offsetMin.y);
            packCellRectTransform.offsetMax = new Vector2(0, packCellRectTransform.offsetMax.y);
        }

        name.text = rankDataSource.GetData().GetLevelManager().GetRankNameforChapter(chapter.chapterId);
        sizeText.text = chapter.boardWidth + "x" + chapter.boardHeight;

        // A per-cell copy keeps each cell's swipe shader values from affecting the other cells; it
        // is made once and kept when the table rebinds this cell.
        if (swipeMaterialInstance == null)
            swipeMaterialInstance = new Material(swipeMaterial);

        int currentRank = rankDataSource.GetData().GetProgressManager().CurrentRank;
        // Chapters past the current rank are locked: with rank 3, chapter 4 is locked and chapter
        // 3 is not.
        locked = chapter.chapterId > currentRank;

        SetLocked(locked);
        // It is started by name so the Animate methods can stop it. It reveals the row one frame
        // later unless an animation takes over first.
        StartCoroutine("SetFullScaleSoon");
    }
    private IEnumerator SetFullScaleSoon()
    {
        yield return null;
        content.localScale = new Vector2(1, 1);
    }

    private void SetLocked(bool locked)
    {
        // A locked row fades to 42 percent opacity; AnimateChapterUnlock restores full opacity.
        canvasGroup.alpha = locked ? .42f : 1f;
    }

    public void RecyclePackCells()
    {
        // Only this chapter's pack cells are deactivated; they stay in the dictionary for the next
        // Init.
        for (int i = 0; i < numPackCells; i++)
        {
            if (packCells.ContainsKey(i))
            {
                packCells[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnPackClick(int packIndex)
    {
        // Taps are ignored while the rank list is not the active view or while a post-animation
        // reload is pending.
        if (!rankDataSource.IsActiveView() || rankDataSource.reloadAfterAnimation)
            return;

        // Locked chapters still open outside production builds.
        if (locked && Syreza.BuildEnvironment.Get_IsProduction())
            return;

        if (chapter != null && packIndex < chapter.PackCount)
        {
            var pack = chapter.packs[packIndex];
            rankDataSource.OpenLevelList(pack);
        }
    }

    public void AnimatePackComplete(int packId)
    {
        StartCoroutine(AnimatePackComplete(packId, 0f));
    }

    private IEnumerator AnimatePackComplete(int packId, float delay)
    {
        yield return new WaitForSeconds(delay);

        Debug.Log("PACKINDEX:" + packId);
        // This remembers the chapter the run started for, since the table may rebind the cell
        // during the waits.
        Chapter animatedChapter = chapter;
        // Packs are matched by packId rather than array position, so every pack with that id
        // animates.
        for (int i = 0; i < chapter.packs.Length; i++)
        {
            if (chapter.packs[i].packId == packId)
            {
                packCells[i].AnimateComplete();
            }
        }

        yield return new WaitForSeconds(.5f);

        // Unlocks clicks half a second after the completion animation starts, unless the cell has
        // been rebound to another chapter meanwhile.
        if (chapter == animatedChapter)
            locked = false;
    }

    public void AnimateChapterUnlock()
    {
        StartCoroutine(AnimateChapterUnlock(.75f));
    }

    private IEnumerator AnimateSwipe(float duration)
    {
        GUIStyle style = new GUIStyle();
        style.wordWrap = false;

        // Populate the font and size properties using the same settings as the UI.Text.
        style.font = name.font;
        style.fontSize = name.fontSize;
        style.fontStyle = name.fontStyle;

        // Set the content using the text defined in the UI.Text. 
        GUIContent nameContent = new GUIContent(name.text);

        // Calling CalcSize using our GUIContent will return a Vector2 containing the size of the unscaled text.
        Vector2 size = style.CalcSize(nameContent);
        // This needs a scene object named UI that has a RectTransform.
        float screenWidth = GameObject.Find("UI").GetComponent<RectTransform>().sizeDelta.x;

        // The swipe width is twice the text's share of the UI width: text 270 wide on a 1080 UI
        // gives 0.5, so the sweep starts at -0.25.
        float swipeWidth = 2f * size.x / screenWidth;
        float startSwipe = -swipeWidth * .5f;

        name.material = swipeMaterialInstance;

        // The particles travel from the text's left edge to its right edge, 35 percent of its
        // height below its center.
        Vector3 particleSystemStartPosition = name.transform.position + new Vector3(-size.x * .5f, -size.y * .35f, 0f);
        Vector3 particleSystemEndPosition = name.transform.position + new Vector3(size.x * .5f, -size.y * .35f, 0f);
        swipeParticles.transform.position = particleSystemStartPosition;

        swipeParticles.gameObject.SetActive(true);

        // The colors are set on this cell's own material copy. The first color matches the dim
        // tint AnimateChapterUnlock gives the name.
        name.material.SetColor("_Color1", new Color32(32, 52, 67, 107));
        name.material.SetColor("_Color2", new Color32(32, 52, 67, 255));

        // A changed name means the table rebound the cell to another rank mid-swipe, so the swipe
        // ends early.
        string rankName = name.text;
        float time = 0;
        while (time < duration)
        {
            if (rankName != name.text)
            {
                time = duration;
                swipeParticles.Stop();
            }
            else
            {
                time += Time.deltaTime;
                float lerpFraction = time / duration;

                // The first pass moves _LerpAmount across one swipe width, -0.25 to 0.25 in the
                // example above.
                name.material.SetFloat("_LerpAmount", startSwipe + swipeWidth * lerpFraction);
                swipeParticles.transform.position = Vector3.Lerp(particleSystemStartPosition, particleSystemEndPosition, lerpFraction);

                yield return null;
            }
        }

        swipeParticles.Stop();

        if (rankName == name.text)
        {
            time = 0;

            while (time < duration)
            {
                time += Time.deltaTime;
                float lerpFraction = time / duration;

                // The second pass carries it one more width, from 0.25 to 0.75, with the particles
                // already stopped.
                name.material.SetFloat("_LerpAmount", startSwipe + swipeWidth + swipeWidth * lerpFraction);

                yield return null;
            }

            // Set shader to default UI.
            name.material = Canvas.GetDefaultCanvasMaterial();
            // Full alpha replaces the dim tint that AnimateChapterUnlock set at the start.
            name.color = new Color32(32, 52, 67, 255);

            // The wait lets emitted particles finish before the particle object switches off.
            yield return new WaitForSeconds(.5f);


            swipeParticles.gameObject.SetActive(false);
        }
        else
        {
            name.material = Canvas.GetDefaultCanvasMaterial();
            name.color = new Color32(32, 52, 67, 255);

            swipeParticles.gameObject.SetActive(false);
        }

        // A cell rebound to another rank keeps the lock that Init gave it.
        if (rankName == name.text)
            locked = false;
    }

    private IEnumerator AnimateChapterUnlock(float delay)
    {
        yield return new WaitForSeconds(delay);

        canvasGroup.alpha = 1;
        // The dim name is the starting point that the swipe brightens.
        name.color = new Color32(32, 52, 67, 107);

        foreach (PackCell packCell in packCells.Values)
        {
            packCell.PrepareUnlock();
        }

        var scaleSequence = DOTween.Sequence();
        // The whole cell pops to 110 percent over 0.5 seconds, then springs back over 0.4 seconds.
        scaleSequence.Append(transform.DOScale(new Vector3(1.1f, 1.1f, 1f), .5f).SetEase(Ease.OutCubic));
        scaleSequence.Append(transform.DOScale(new Vector3(1f, 1f, 1f), .4f).SetEase(Ease.OutElastic, 1.2f, .2f));
        scaleSequence.Play();

        yield return new WaitForSeconds(.5f);

        // The swipe starts as the pop peaks, 1.25 seconds after the public call, and runs
        // alongside the pack reveals.
        StartCoroutine(AnimateSwipe(.75f));

        // Pack cells are revealed one at a time, 0.2 seconds apart.
        foreach (PackCell packCell in packCells.Values)
        {
            packCell.AnimateUnlock();
            yield return new WaitForSeconds(.2f);
        }
    }
}
