/*
 * Builds and runs a letter-swipe board in Unity UI. Init sizes tiles from the shorter side of this
 * rect, creates a tile for each non-null entry from WB2Board.GetTiles and scales them in.
 * OnTileTouch adds adjacent, unselected tiles to selectedTiles and rebuilds currentWord; a global
 * mouse-up in Update calls OnPointerUp, which sends the selection to board.GuessWord. A match
 * flies the tiles to answer slots and drops the remaining tiles into place; a miss deselects them.
 * Either way the shared selection state (selectedTiles, lastSelectedTile, currentWord) is cleared,
 * as it is by PauseTutorial and the tutorial loop, which replays a DOTween sequence plus a
 * LeanTween spline through the same OnTileTouch path.
 */
using System;

using System.Collections;

using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;

using Fenlera;

using Syreza;



public class WB2BoardController : MonoBehaviour
{
    [SerializeField] GameObject tilePrefab;

    [SerializeField] Text swipedWord;

    [SerializeField] GameObject tutorialHand;

    [SerializeField] Image tutorialHandImage;

    [SerializeField] Image tutorialSplashImage;

    [SerializeField] Sprite tutorialHandUp;

    [SerializeField] Sprite tutorialHandDown;

    [SerializeField] Text tutorialText;

    /// <summary>
    /// Used by UpdateTiles: each falling tile waits collapseTileDelay plus any extra delay, then
    /// moves for collapseTileDuration.
    /// </summary>
    [SerializeField] float collapseTileDuration = 0.2f;

    [SerializeField] float collapseTileDelay = 0.2f;

    /// <summary>
    /// Used by AnimateTiles: tile i starts flying at correctAnswerAnimationDelay + i *
    /// correctAnswerAnimationTileIncrDelay and flies for correctAnswerAnimationDuration.
    /// </summary>
    [SerializeField] float correctAnswerAnimationDelay = 0.05f;

    [SerializeField] float correctAnswerAnimationDuration = 0.4f;

    [SerializeField] float correctAnswerAnimationTileIncrDelay = 0.035f;

    /// <summary>
    /// Started in Init only when the data is main, and stopped in TriggerLevelCompleted.
    /// </summary>
    public LevelTimer levelTimer;



    WB2Board board;

    /// <summary>
    /// Same indexing as board.GetTiles(); holds null where the board has no tile. AnimateInTiles
    /// treats index / boardWidth as the row, so the order is row-major.
    /// </summary>
    WB2TileController[] tiles = null;



    /// <summary>
    /// Anchor for the adjacency check in OnTileTouch; null means the next touched tile starts a new
    /// chain.
    /// </summary>
    WB2TileController lastSelectedTile = null;

    /// <summary>
    /// Tiles in the order they were selected. Reset sets it to null, and OnPointerUp returns early
    /// until Init allocates it again.
    /// </summary>
    ArrayList selectedTiles = null;

    /// <summary>
    /// Shorter side of this rect, from CalcSize; Init divides it by boardWidth to get tileSize.
    /// </summary>
    float maxBoardHeight;

    float tileSize;

    public Level level = null;

    /// <summary>
    /// When true, GetPositionForCoordinate shifts every tile right by half a tile.
    /// </summary>
    bool isNonSquare = false;



    string currentWord = null;



    /// <summary>
    /// Stays null until the first ActivateTutorial. PauseTutorial only pauses it; the next
    /// activation kills it.
    /// </summary>
    Sequence tutorialSequence = null;



    /// <summary>
    /// Counts consecutive releases that selected at most one tile; HandleTaps uses it for the swipe
    /// hint.
    /// </summary>
    int tappedCount = 0;

    /// <summary>
    /// Makes the next Init fade the swiped-word label back in, even when the level number has not
    /// changed.
    /// </summary>
    bool didDisable = false;

    DataContainer data;



    [HideInInspector]

    public WB2AnswerController answerController = null;

    [HideInInspector]

    public WB2GameController gameController = null;



    /// <summary>
    /// Set by OnTileTouch and consumed by OnPointerUp, so a mouse-up with no touch before it does
    /// nothing.
    /// </summary>
    bool isTouching = false;



    void Awake()

    {

        board = new WB2Board();

    }



    void Update()

    {

        // Releases are detected globally on mouse button 0, not per tile. They are ignored while
        // the game controller shows the solution.
        if (Input.GetMouseButtonUp(0) && !gameController.isShowingSolution)

        {

            OnPointerUp();

        }

    }



    void OnDisable()

    {

        didDisable = true;

    }



    public void ReInitBoard()

    {

        Init(level, data);

    }



    public void Init(Level level, DataContainer data)

    {

        this.data = data;



        // Read before this.level is replaced. It is -1 on the first call and is compared at the
        // fade check further down.
        int previousGlobalNum = (this.level == null) ? -1 : data.GetLevelManager().GlobalLevelNumber(this.level.packId, this.level.levelId);

        this.level = level;



        // Reset destroys the old tiles and nulls selectedTiles, so it must run before the new list
        // and tiles are created.
        Reset();



        CalcSize();

        selectedTiles = new ArrayList();

        board.InitWithBoard(level);

        // Example: a 600x800 rect gives maxBoardHeight 600, and with boardWidth 4 each tile is 150
        // units.
        tileSize = maxBoardHeight / board.boardWidth;



        WB2TileData[] tilesData = board.GetTiles();

        tiles = new WB2TileController[tilesData.Length];

        // Any empty tile entry makes the board non-square.
        bool foundEmptyTile = false;

        for (int i = 0; i < tilesData.Length; i++)

        {

            if (tilesData[i] != null)

            {

                WB2TileController tile = CreateTile(tilesData[i], tileSize, transform);

                tile.onBoard = true;

                tiles[i] = tile;

            }

            else

            {

                foundEmptyTile = true;

            }

            // Reassigned on every pass; after the loop it is true if any entry was null.
            isNonSquare = foundEmptyTile;

        }

        // Snaps tiles marked dirty to their grid positions without tweening.
        UpdateTiles(false);



        if (Fenlera.Singleton<DataHolder>.Instance.ActiveCampaign.IsMain())

        {

            // Runs on level 0 of packs 0 and 1 every time. In chapter 0 it runs only until the
            // pref below is set.
            if ((level.levelId == 0 && level.packId < 2) || (level.chapterId == 0 && PlayerPrefs.GetInt("tutorialShown", 0) == 0))

            {

                // RestartTutorial pauses the tutorial first, then starts it after 1.1s only if
                // nothing is selected.
                StartCoroutine(RestartTutorial(1.1f));

                PlayerPrefs.SetInt("tutorialShown", 1);

                tutorialText.gameObject.SetActive(true);



                // The hint names the level's first word; ShowNextTutorialWord later swaps in the
                // next unfinished one.
                string tutString = "" + Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("tutorial_swipe") + " '" + level.words[0] + "'";

                tutorialText.text = tutString.ToUpper();

                tutorialText.DOFade(1f, 0.25f);

            }

            else

            {

                PauseTutorial();

                tutorialText.gameObject.SetActive(false);

            }

        }

        else

        {

            PauseTutorial();

            tutorialText.gameObject.SetActive(false);

        }



        AnimateInTiles();



        int newGlobalNum = data.GetLevelManager().GlobalLevelNumber(level.packId, level.levelId);

        // Fades the label back in only on a level change or after OnDisable, with a 0.8s delay.
        if (previousGlobalNum != newGlobalNum || didDisable)

        {

            didDisable = false;

            Tweener fade = swipedWord.DOFade(1f, 0.5f);

            fade.SetDelay(0.8f);

        }

        

        if (data.IsMain())

        {

            Singleton<HiddenRewardsManager>.Instance.AddRewards(level, board, tiles, data);

            levelTimer.TryStartTimer(level);

        }

    }



    public void ActivateTutorial()

    {

        // The hand demo only plays when level.board has length 4 and the board is not yet
        // completed.
        if (level.board.Length != 4 || board.IsBoardCompleted())

        {

            return;

        }



        tutorialHandImage.sprite = tutorialHandUp;



        // Kills the previous run so repeated activations do not stack sequences.
        tutorialSequence.Kill();

        tutorialSequence = null;



        tutorialSequence = DOTween.Sequence();



        tutorialHand.gameObject.SetActive(true);



        Color c = tutorialHandImage.color;

        c.a = 0;

        tutorialHandImage.color = c;



        RectTransform hand = tutorialHand.transform as RectTransform;



        hand.SetAsLastSibling();



        int[] positions = board.GetPositionsForSolution();

        int startPos = positions[0];



        // Puts the hand a little right of and below the tile centre. For tileSize 150 the offset
        // is (7.5, -37.5).
        Vector2 offset = new Vector2(tileSize * 0.05f, tileSize * -0.25f);

        WB2TileController tile = tiles[startPos];



        // The hand starts at double size and shrinks to 1 while it fades in.
        hand.localScale = new Vector3(2f, 2f, 2f);



        hand.localPosition = GetPositionForCoordinate(tile.tileData.x, tile.tileData.y, tileSize, board) + offset;



        tutorialSequence.AppendInterval(1f);



        tutorialSequence.Append(tutorialHandImage.DOFade(1f, 0.75f));



        tutorialSequence.Join(hand.DOScale(1f, 0.65f));



        float timeBeforeSwipe = 0.75f;



        //Cross-fade with hand sprite

        tutorialSequence.Join(DOVirtual.DelayedCall(0.5f + timeBeforeSwipe , delegate ()

        {

            // Joined to the fade that starts at 1s, so this fires about 1.25s later. It shows the
            // pressed hand and the splash, then selects the first tile with the tutorial flag so
            // the tutorial does not pause itself.
            tutorialHandImage.sprite = tutorialHandDown;



            Color splashColor = tutorialSplashImage.color;

            splashColor.a = 1f;

            tutorialSplashImage.color = splashColor;



            OnTileTouch(tile, true);

        }));



        //Splash-fade in/out

        tutorialSequence.AppendCallback(delegate ()

        {

            // Appended after the longest joined item, so the splash fades only after the press.
            tutorialSplashImage.DOFade(0f, 0.4f).SetEase(Ease.InOutCubic);

        });



        tutorialSequence.AppendInterval(0.3f + timeBeforeSwipe);



        // The first and last tiles get an extra exact point, so the array has positions.Length + 2
        // entries. Example with 3 tiles: jittered p0, p0, jittered p1, jittered p2, p2.
        Vector3[] spline = new Vector3[positions.Length + 2];

        int i = 0;

        for (int j = 0; j < positions.Length; j++)

        {

            WB2TileController t = tiles[positions[j]];

            spline[i++] = (GetPositionForCoordinate(t.tileData.x, t.tileData.y, tileSize, board) + offset + new Vector2(tileSize * UnityEngine.Random.Range(-0.1f, 0f), tileSize * UnityEngine.Random.Range(-0.1f, 0.1f)));

            if(j == 0)

            {

                t = tiles[positions[j]];

                spline[i++] = (GetPositionForCoordinate(t.tileData.x, t.tileData.y, tileSize, board) + offset);

            }else if(j == positions.Length - 1)

            {

                t = tiles[positions[j]];

                spline[i++] = (GetPositionForCoordinate(t.tileData.x, t.tileData.y, tileSize, board) + offset);

            }

        }

        

        // LeanTween runs outside the DOTween sequence and is lined up only by its own 2.85s delay,
        // which is why PauseTutorial cancels it separately.
        LeanTween.moveSplineLocal(hand.gameObject, spline, 1.8f).setDelay(2.1f + timeBeforeSwipe).setEase(LeanTweenType.linear);



        Vector3 previousPos = hand.localPosition;



        // Schedules one touch per remaining tile, spaced by distance. The second tile waits 0.01s;
        // later tiles wait 0.5s per tile-length, so a diagonal step of √2 waits about 0.71s.
        for (int j = 1; j < positions.Length; j++)

        {

            WB2TileController t = tiles[positions[j]];

            Vector3 pos = (GetPositionForCoordinate(t.tileData.x, t.tileData.y, tileSize, board) + offset);

            float dist = Vector3.Magnitude(pos - previousPos) / tileSize;



            float timeDelay = (j == 1) ? 0.01f : 0.5f * dist;



            // t is declared inside the loop, so each callback touches its own tile.
            tutorialSequence.Append(DOVirtual.DelayedCall(timeDelay, delegate ()

            {

                OnTileTouch(t, true);

            }));



            tutorialSequence.AppendInterval(0.01f);



            previousPos = pos;

        }



        tutorialSequence.AppendInterval(0.7f);

        tutorialSequence.AppendCallback(delegate ()

        {

            // Reuses the outer i and deselects every tile, then clears the selection the demo
            // built.
            for (i = 0; i < tiles.Length; i++)

            {

                WB2TileController t = tiles[i];

                t.SetSelected(false, true);

                swipedWord.text = currentWord = string.Empty;



                lastSelectedTile = null;

                selectedTiles = new ArrayList();

            }

        });



        tutorialSequence.AppendCallback(delegate ()

        {

            tutorialHandImage.sprite = tutorialHandUp;

        });



        tutorialSequence.AppendInterval(0.5f);



        tutorialSequence.Append(hand.DOScale(2f, 0.7f));



        tutorialSequence.Join(tutorialHandImage.DOFade(0f, 0.8f));



        // Schedules the demo to replay 7s after this call; PauseTutorial cancels the pending
        // Invoke.
        Invoke("ActivateTutorial", 7f);

    }



    void PauseTutorial()

    {

        // Undoes any selection in progress, whether the player or the demo made it.
        for (int i = 0; i < selectedTiles.Count; i++)

        {

            WB2TileController t = selectedTiles[i] as WB2TileController;

            t.SetSelected(false, false);

        }

        swipedWord.text = currentWord = string.Empty;



        lastSelectedTile = null;

        selectedTiles = new ArrayList();



        LeanTween.cancel(tutorialHand.gameObject);



        // Paused, not killed; the next ActivateTutorial kills it before building a new one.
        tutorialSequence.Pause();



        CancelInvoke("ActivateTutorial");



        tutorialHand.SetActive(false);

    }



    public IEnumerator RestartTutorial(float delay)

    {

        PauseTutorial();



        yield return new WaitForSeconds(delay);



        // After the wait, the demo restarts only if the player is not in the middle of a swipe.
        if (selectedTiles.Count == 0)

        {

            ActivateTutorial();

        }

    }



    /*-

       WINNING

    -*/

    public bool IsLevelCompleted()

    {

        return board.IsBoardCompleted();

    }

    public bool HasCompletedWord(string word)

    {

        return board.HasCompletedWord(word);

    }

    /*-

       SELECTION

    -*/

    public void OnTileTouch(WB2TileController tile, bool tutorial = false)

    {

        if (!tutorial)

        {

            // A real touch while the demo plays stops it and schedules a fresh run 3s later.
            if (tutorialSequence != null && tutorialSequence.IsPlaying())

            {

                PauseTutorial();

                StartCoroutine(RestartTutorial(3f));

            }

        }

        isTouching = true;

        

        // isTouching is already set, so sliding back over a selected tile still lets the release
        // be handled.
        if (tile.Selected)

        {

            return;

        }

        // Accepts the first tile, or a different tile next to the last one. Other tiles are
        // ignored, but the word below is still rebuilt.
        if (lastSelectedTile == null || (lastSelectedTile != tile && board.IsNeighbours(lastSelectedTile.tileData, tile.tileData)))

        {

            lastSelectedTile = tile;

            tile.SetSelected(true, true);



            selectedTiles.Add(tile);



            Singleton<AudioManager>.Instance.PlayTileSelected(selectedTiles.Count,0f);

        }

        

        currentWord = GetWordFromSelectedTiles();

        // On the first letter, any pending fade-out is killed and the label fades back in.
        if(currentWord.Length == 1)

        {

            swipedWord.DOKill();

            swipedWord.DOFade(1f, 0.15f);

        }



        swipedWord.text = currentWord.ToUpper();



        answerController.BobTile(selectedTiles.Count);

    }

    string GetWordFromSelectedTiles()

    {

        string word = string.Empty;

        for (int i = 0; i < selectedTiles.Count; i++)

        {

            WB2TileController tile = (WB2TileController)selectedTiles[i];

            word += tile.tileData.letter;

        }

        return word;

    }

    /*-

       TOUCH UP

    -*/

    public void OnPointerUp(bool autoMove = false)

    {

        if (isTouching)

        {

            isTouching = false;

        }

        else

        {

            return;

        }



        // selectedTiles stays null between Reset and Init's new list.
        if (selectedTiles == null)

        {

            return;

        }



        WB2TileData[] selectedTilesArray = GetTileDataArrayFromSelectedTiles();



        // Runs before the guess so one-tile taps are counted whatever the result.
        HandleTaps(selectedTilesArray.Length);



        // GuessWord calls OnDiscoveredNewWord when a word is found for the first time.
        WB2Board.GuessResult result = board.GuessWord(selectedTilesArray, OnDiscoveredNewWord);



        if (result != WB2Board.GuessResult.Wrong)

        {

            // Rewards are checked against selectedTiles before AnimateTiles marks those tiles as
            // off the board.
            int numMatchingRewards = Singleton<HiddenRewardsManager>.Instance.CheckRewards(level, selectedTiles, board.IsBoardCompleted());



            AnimateTiles(selectedTiles);

            

            // When rewards were found, the fall of the remaining tiles is held back 0.35s.
            if(numMatchingRewards > 0)

            {

                UpdateTiles(true, 0.35f);

            }else

            {

                UpdateTiles(true, 0f);

            }



            ResetTapCount();



            ShowNextTutorialWord();

        }else

        {

            for (int i = 0; i < selectedTiles.Count; i++)

            {

                WB2TileController tile = selectedTiles[i] as WB2TileController;

                tile.SetSelected(false, true);

            }

        }

        

        // The selection is cleared after both right and wrong guesses.
        lastSelectedTile = null;

        selectedTiles = new ArrayList();



        currentWord = string.Empty;

        swipedWord.DOKill();



        // The label fades out after 1.25s and then its text is cleared. A new first letter kills
        // this tween in OnTileTouch.
        Tweener fade = swipedWord.DOFade(0f, 0.75f);

        fade.SetDelay(1.25f);

        fade.OnComplete(delegate () {

            swipedWord.text = string.Empty;

        });



        if (board.IsBoardCompleted())

        {

            // While rewards or the hintometer are still animating, completion is handed to the
            // rewards manager. It calls TriggerLevelCompleted later with foundReward left at its
            // default, true.
            if (Singleton<HiddenRewardsManager>.Instance.HasPendingRewards() || Singleton<HintometerController>.Instance.IsAnimatingHintometer())

            {

                Singleton<HiddenRewardsManager>.Instance.OnHiddenRewardsCompleted = TriggerLevelCompleted;

            }else

            {

                TriggerLevelCompleted(false);

            }        

        }

        else if (result != WB2Board.GuessResult.Wrong)

        {

            // After a correct but not final word, a board with no solution left is reported as
            // stuck.
            bool solutionExists = board.HasPossibleSolution();



            if (!solutionExists)

            {

                gameController.SetBoardStuckState(true, result);

            }

        }

    }

    void TriggerLevelCompleted(bool foundReward = true)

    {

        levelTimer.Stop();

        gameController.LevelCompleted(foundReward);



        PlayerPrefs.SetString("nextword", string.Empty);



        tutorialText.DOFade(0f, 0.25f);



        // Clears the deferred callback so it cannot complete the level a second time.
        Singleton<HiddenRewardsManager>.Instance.OnHiddenRewardsCompleted = null;

    }

    void OnDiscoveredNewWord(string word)

    {

        // GetIndexForWord returns -1 when the word is not in level.words.
        Singleton<MasterCommanderBase>.Instance.HintsManager.AddHintsForDiscoveredWord(level, GetIndexForWord(word), word.Length, level.words.Length);

    }

    int GetIndexForWord(string word)

    {

        for (int i = 0; i < level.words.Length; i++)

        {

            if (level.words[i].Equals(word))

            {

                return i;

            }

        }

        return -1;

    }

    void ShowNextTutorialWord()

    {

        // Single-word levels keep the hint set in Init.
        if (level.words.Length == 1) { return; }



        string nextWord = string.Empty;

        // Takes the first word not yet completed. If every word is done, nextWord stays empty and
        // the hint ends with empty quotes.
        for (int i = 0; i < level.WordCount; i++)

        {

            if (!board.HasCompletedWord(level.words[i]))

            {

                nextWord = level.words[i];

                break;

            }

        }

        string tutString = "" + Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("tutorial_swipe") + " '" + nextWord + "'";

        tutorialText.text = tutString.ToUpper();

    }

    void AnimateTiles(ArrayList tiles)

    {

        // Needs currentWord, so it must run before OnPointerUp clears it.
        ArrayList positions = answerController.GetTransformsForWord(currentWord);

        for (int i = 0; i < tiles.Count; i++)

        {

            WB2TileController tileController = tiles[i] as WB2TileController;

            if (i < positions.Count)

            {

                RectTransform toTransform = positions[i] as RectTransform;



                if (toTransform != null)

                {

                    tileController.onBoard = false;



                    RectTransform rt = tileController.transform as RectTransform;

                    rt.SetAsLastSibling();



                    // Matches the tile to the slot width. Example: a 60 slot and a 150 tile give
                    // 0.4 * 1.0490798 ≈ 0.42. The tween reaches 90% of that, and SetScale finishes
                    // at full size.
                    float scale = 1.0490798f * (toTransform.sizeDelta.x / rt.sizeDelta.x);

                    // With the defaults, tile 3 starts at 0.05 + 3 * 0.035 = 0.155s.
                    float delay = correctAnswerAnimationDelay + i * correctAnswerAnimationTileIncrDelay;



                    tileController.transform.DOKill();



                    tileController.transform.DOMove(toTransform.position, correctAnswerAnimationDuration).SetDelay(delay).SetEase(Ease.Linear);

                    tileController.transform.DOScale(scale * 0.9f, correctAnswerAnimationDuration).SetDelay(delay).SetEase(Ease.Linear).OnComplete(delegate ()

                    {

                        tileController.StartParticles();

                        toTransform.gameObject.SetActive(false);

                        tileController.SetImageState(false, true);

                        tileController.SetScale(scale, true);

                    });

                }

            }

        }



        // The sound starts as the last tile lands plus 0.15s. For 4 tiles: 0.05 + 0.14 + 0.15 =
        // 0.34s.
        float delayForBlob = correctAnswerAnimationDelay + tiles.Count * correctAnswerAnimationTileIncrDelay + 0.15f;

        if (board.IsBoardCompleted())

        {

            Singleton<AudioManager>.Instance.PlayCorrectLastAudio(delayForBlob);

        }

        else

        {

            Singleton<AudioManager>.Instance.PlayCorrectAudio(delayForBlob);

        }

        // Highlights the next answer slot while the board can still be solved, otherwise removes
        // all highlights.
        if (board.HasPossibleSolution())

        {

            answerController.HighlightNext();

        }

        else

        {

            answerController.DeHighlightAll();

        }

    }



    void UpdateTiles(bool animate = true, float delay = 0f)

    {

        for (int i = 0; i < tiles.Length; i++)

        {

            WB2TileController tile = tiles[i];

            // Only tiles still on the board whose data is marked dirty are moved, and only along Y
            // when animated.
            if (tile != null && tile.tileData.isDirty == true && tile.tileData.isRemovedFromBoard == false)

            {

                Vector2 pos = GetPositionForCoordinate(tile.tileData.x, tile.tileData.y, tileSize, board);



                if (animate)

                {

                    tile.transform.DOLocalMoveY(pos.y, collapseTileDuration).SetEase(Ease.InOutCubic).SetDelay(collapseTileDelay + delay);

                }

                else

                {

                    tile.transform.localPosition = pos;

                }

            }

        }

    }



    /*-

       ANIMATE

    -*/

    public void AnimateInTiles()

    {

        // Every tile waits at least 0.5s. A further 0.2s is spread across tiles.Length per row.
        // Example: 16 tiles, width 4: a step of 0.0125, so row 3 starts at 0.5375s.
        float minDelay = 0.50f;

        float maxDelay = 0.2f;

        float diffDelay = maxDelay / tiles.Length;



        for (int i = 0; i < tiles.Length; i++)

        {

            WB2TileController tile = tiles[i];

            if (tile != null && tile.onBoard == true)

            {

                tile.SetDefaultColors();

                tile.transform.localScale = Vector2.zero;



                // Integer division gives the row before it is converted to float.
                float row = (i / board.boardWidth);

                Tweener anim = tile.transform.DOScale(1f, 0.35f).SetEase(Ease.OutBack).SetDelay(row * diffDelay + minDelay);

                anim.easeOvershootOrAmplitude = 0.6f;

            }

        }

    }

    public void AnimateOutTiles()

    {

        for (int i = 0; i < tiles.Length; i++)

        {

            WB2TileController tile = tiles[i];

            if (tile != null && tile.onBoard == true)

            {

                // Only tiles still on the board shrink; tiles already moved to answer slots keep
                // their state.
                Tweener anim = tile.transform.DOScale(0f, 0.35f).SetEase(Ease.InBack);

                anim.easeOvershootOrAmplitude = 0.6f;

            }

        }

    }

    /*-

       UTIL

    -*/

    WB2TileData[] GetTileDataArrayFromSelectedTiles()

    {

        WB2TileData[] tileDataArray = new WB2TileData[selectedTiles.Count];

        for (int i = 0; i < tileDataArray.Length; i++)

        {

            tileDataArray[i] = ((WB2TileController)selectedTiles[i]).tileData;

        }

        return tileDataArray;

    }



    void CalcSize()

    {

        RectTransform rect = this.transform as RectTransform;

        float width = rect.GetRealSizeForRectTransform().x;

        float height = rect.GetRealSizeForRectTransform().y;

        // Uses the shorter side, so a square grid fits in either orientation.
        maxBoardHeight = height > width ? width : height;

    }



    WB2TileController CreateTile(WB2TileData tileData, float tileSize, Transform parent)

    {

        WB2TileController tile = Instantiate(tilePrefab).GetComponent<WB2TileController>();

        // The tile is set up only if the prefab has a WB2TileController.
        if (tile != null)

        {

            tile.tileData = tileData;

            tile.SetLetter(tileData.letter.ToUpper());

            tile.name = "Tile_" + tileData.letter.ToUpper();



            RectTransform rt = (RectTransform)tile.transform;

            rt.sizeDelta = new Vector2(tileSize, tileSize);

            // Passing false keeps the local size set above instead of keeping the world transform.
            tile.transform.SetParent(parent, false);

        }

        return tile;

    }



    /// <summary>
    /// Centres the grid on the origin. Example: width 4, tileSize 150 gives xplace -225, so x = 0
    /// sits at -225 and x = 3 at 225; non-square boards add 75.
    /// </summary>
    Vector2 GetPositionForCoordinate(int x, int y, float tileSize, WB2Board board)

    {

        float sizeOffset = (isNonSquare) ? tileSize * 0.5f : 0f;

        float xplace = (-(float)board.boardWidth + 1f) * 0.5f * tileSize + sizeOffset;

        float yplace = (-(float)board.boardHeight + 1) * 0.5f * tileSize;

        return new Vector2((x * tileSize) + xplace, (y * tileSize) + yplace);

    }



    public WB2Board GetBoard()

    {

        return board;

    }



    void HandleTaps(int selectedTileCount)

    {

        // A multi-tile swipe resets the count. The third one-tile release in chapter 0 shows the
        // swipe toast and starts counting again.
        if(selectedTileCount > 1)

        {

            tappedCount = 0;

            return;

        }

        tappedCount++;

        if (tappedCount > 2 && level.chapterId == 0)

        {

            string text = Singleton<MasterCommanderBase>.Instance.Localization.GetString("swipe_the_word");

            Singleton<Notifier>.Instance.Toast(text);

            ResetTapCount();

        }

    }

    void ResetTapCount()

    {

        tappedCount = 0;

    }



    /* RESET */

    public void Reset()

    {

        selectedTiles = null;

        if(tiles != null)

        {

            for (int i = 0; i < tiles.Length; i++)

            {

                WB2TileController tile = tiles[i];

                if (tile != null)

                {

                    // Tiles on the board shrink over 0.2s before they are destroyed; tiles already
                    // in answer slots are destroyed after a zero-length tween.
                    float delay = (tile.onBoard == true) ? 0.2f : 0f;

                    tile.transform.DOScale(0f, delay).SetEase(Ease.InCubic).OnComplete(delegate () { DestroyImmediate(tile.gameObject); });

                }

            }

        }

        lastSelectedTile = null;

        swipedWord.text = string.Empty;

        currentWord = string.Empty;



        tutorialHand.gameObject.SetActive(false);

    }



    /* CHEAT */

    public int NumSwipedWords()

    {

        return board.NumSwipedWords();

    }

    public float SwipeWord(string wordPositions)

    {

        // Expects "x,y-x,y". Example: "0,0-1,0-1,1" gives 3 pieces and returns 3 * 0.2 + 1.5 =
        // 2.1s as the caller's wait.
        string[] pieces = wordPositions.Split("-"[0]);

        StartCoroutine(SwipeWordCR(pieces));

        return pieces.Length * 0.2f + 1.5f;

    }

    public IEnumerator SwipeWordCR(string[] positionStrings)

    {

        for (int i = 0; i < positionStrings.Length; i++)

        {

            string posString = positionStrings[i];

            string[] coordinates = posString.Split(","[0]);

            int x = ConvertToInt(coordinates[0]);

            int y = ConvertToInt(coordinates[1]);



            WB2TileController tile = GetTileForCoordinate(x, y);

            if (tile != null)

            {

                OnTileTouch(tile);

                // Waits only after a tile is found, and the wait shrinks by 10ms each step: 0.2,
                // 0.19, 0.18s.
                yield return new WaitForSeconds(0.2f - i * 0.01f);

            }

        }

        yield return new WaitForSeconds(0.5f);

        // OnPointerUp proceeds only if some OnTileTouch set isTouching, so a run that matched no
        // tile ends with no guess.
        OnPointerUp(true);

    }

    int ConvertToInt(string str)

    {

        // A missing or empty part becomes 0; non-numeric text makes Convert.ToInt32 throw.
        if (String.IsNullOrEmpty(str))

        {

            return 0;

        }

        return Convert.ToInt32(str);

    }

    public WB2TileController GetTileForCoordinate(int x, int y)

    {

        // Linear scan that returns the first tile at (x, y), or null if none matches.
        foreach (WB2TileController tile in tiles)

        {

            if (tile != null && tile.tileData != null && tile.tileData.x == x && tile.tileData.y == y)

            {

                return tile;

            }

        }

        return null;

    }

}
