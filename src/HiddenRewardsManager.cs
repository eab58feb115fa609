/*
 * Places hidden lightning and free-spin rewards on board tiles, records which ones a player has
 * collected and tells listeners when reward animations after a finished board are done.
 * GetRewardingTilesForLevel seeds Unity's random generator from the level board and user, picks a
 * lightning count from configured probabilities, chooses distinct cells and drops cells already
 * used. AddRewards turns those cells into prefab instances on matching tiles. CheckRewards marks
 * found rewards used in PlayerPrefs and, on board completion, records their types as pending until
 * the hintometer or spinner events clear them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syreza;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HiddenRewardsManager : Fenlera.Singleton<HiddenRewardsManager>
{
    [SerializeField]
    [Header("Reward Prefabs")]
    private GameObject lightningPrefab;
    [SerializeField]
    private GameObject freeSpinPrefab;

    /// <summary>
    /// Raised with true when a hintometer or free-spin completion event leaves no reward type
    /// pending.
    /// </summary>
    public Action<bool> OnHiddenRewardsCompleted;

    /// <summary>
    /// Must be set through SetData before keys are built, since they read its year key.
    /// </summary>
    private DataContainer data;

    /// <summary>
    /// Reward types whose found-animation must finish before the board counts as done; only the
    /// keys matter.
    /// </summary>
    private Dictionary<Type, bool> pendingRewardTypes = new Dictionary<Type, bool>();

    void Start()
    {
        // The hintometer singleton and an object tagged SpinnerButton with a
        // SpinnerButtonController must exist when this starts.
        HintometerController.Instance.OnHintometerAnimationCompleted += HintometerAnimationCompleted;
        GameObject.FindGameObjectWithTag("SpinnerButton").GetComponent<SpinnerButtonController>().OnFreeSpinRewarded += FreeSpinRewardCompleted;
    }

    public void SetData(DataContainer data)
    {
        this.data = data;
    }

    public void AddRewards(Level level, WB2Board board, WB2TileController[] tiles, DataContainer data)
    {
        // Completed levels get no rewards. The data parameter is used only for this check; keys
        // use the field set by SetData.
        if (level.IsCompleted(data))
        {
            return;
        }

        Point[] rewardCoords = GetRewardingTilesForLevel(level, board);
        // Exactly three cells plus a filled hintometer replace the three lightnings with one free
        // spin on the first cell. Used lightnings are removed first, so a level with one already
        // collected gets two lightnings instead.
        bool showFreeSpinReward = rewardCoords.Length == 3 && HintometerController.UserHasFilledHintometer == 1;
        if (!showFreeSpinReward)
        {
            AddLightnings(level, board, tiles, rewardCoords);
        }
        else
        {
            AddFreeSpins(tiles, rewardCoords[0]);
        }
    }

    private void AddLightnings(Level level, WB2Board board, WB2TileController[] tiles, Point[] coordinates)
    {
        foreach (Point coord in coordinates)
        {
            WB2TileController tileController = GetTileForCoordinate(coord.x, coord.y, tiles);
            if (tileController != null)
            {
                // Cells with no matching tile are skipped.
                IHiddenReward reward = InstansiatePrefab(lightningPrefab, tileController.transform.position, tileController.transform);
                tileController.SetHiddenReward(reward, coord);
            }
        }
    }

    private void AddFreeSpins(WB2TileController[] tiles, Point coordinate)
    {
        WB2TileController tileController = GetTileForCoordinate(coordinate.x, coordinate.y, tiles);
        if (tileController != null)
        {
            IHiddenReward reward = InstansiatePrefab(freeSpinPrefab, tileController.transform.position, tileController.transform);
            tileController.SetHiddenReward(reward, coordinate);
        }
    }

    private IHiddenReward InstansiatePrefab(GameObject prefab, Vector3 position, Transform parentTransform)
    {
        // Parenting the instance and zeroing its localPosition centres the reward on the tile. The
        // returned component is null if the prefab has no IHiddenReward.
        GameObject go = GameObject.Instantiate(prefab, position, Quaternion.identity);
        go.transform.SetParent(parentTransform);
        go.transform.localPosition = new Vector2(0, 0);
        return go.GetComponent(typeof(IHiddenReward)) as IHiddenReward;
    }

    public WB2TileController GetTileForCoordinate(int x, int y, WB2TileController[] tiles)
    {
        // A linear scan returns the first tile whose tileData x and y match, skipping null tiles
        // or null data.
        foreach (WB2TileController tileController in tiles)
        {
            if (tileController != null && tileController.tileData != null)
            {
                if (tileController.tileData.x == x && tileController.tileData.y == y)
                {
                    return tileController;
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Returns how many selected tiles held a reward of either kind.
    /// </summary>
    public int CheckRewards(Level level, ArrayList selectedTiles, bool boardCompleted)
    {
        int hiddenRewardsFound = 0;
        for (int i = 0; i < selectedTiles.Count; i++)
        {
            WB2TileController tileController = selectedTiles[i] as WB2TileController;
            if (tileController.HasHiddenReward())
            {
                hiddenRewardsFound++;
                //Mark as found
                Type currentType = tileController.GetHiddenReward().GetType();
                // Compares exact runtime types, so subclasses of either reward type are not marked
                // used.
                if (currentType == typeof(LightningController))
                {
                    // The coordinate stored on the tile by SetHiddenReward builds the PlayerPrefs
                    // key, matching the cell drawn for this level.
                    SetLightningStatusUsed(level, new Point(tileController.hiddenRewardCoord.x, tileController.hiddenRewardCoord.y));
                }
                else if (currentType == typeof(FreeSpinReward))
                {
                    SetFreespinStatusUsed(level, new Point(tileController.hiddenRewardCoord.x, tileController.hiddenRewardCoord.y));
                }

                tileController.GetHiddenReward().OnFound();

                //Determin if we need to wait for this reward type to complete animation before marking level as completed
                if (boardCompleted)
                {
                    // Only a completed board waits, with one entry per type however many rewards
                    // were found.
                    pendingRewardTypes[currentType] = true;
                }
            }
        }

        return hiddenRewardsFound;
    }

    //Delegate method for Hintometer score
    private void HintometerAnimationCompleted()
    {
        // Removing an absent type has no effect, so completion is still raised when nothing was
        // pending.
        pendingRewardTypes.Remove(typeof(LightningController));
        CheckPendingRewards();
    }

    //Delegate method for spin-button
    private void FreeSpinRewardCompleted()
    {
        pendingRewardTypes.Remove(typeof(FreeSpinReward));
        CheckPendingRewards();
    }

    private void CheckPendingRewards()
    {
        // Without a listener nothing is raised, and the pending state waits for a later event.
        if (OnHiddenRewardsCompleted == null)
        {
            return;
        }

        //See if there is any pending rewards that have animation that need to complete before we continue
        if (!HasPendingRewards())
        {
            OnHiddenRewardsCompleted(true);
        }
    }

    public bool HasPendingRewards()
    {
        return pendingRewardTypes.Count > 0;
    }

    public Point[] GetRewardingTilesForLevel(Level level, WB2Board board)
    {
        // Setting the global seed also changes every later UnityEngine.Random call elsewhere in
        // the game. The board's hash is computed here: string.GetHashCode changes from one start to the next.
        UnityEngine.Random.seed = System.Linq.Enumerable.Aggregate(level.board, 17, (hash, letter) => hash * 31 + letter) + UserMethods.Player.userId.GetHashCode();
        Dictionary<string, bool> addedCoords = new Dictionary<string, bool>();

        int numberOfLightnings = 0;

        // Users who have not played a pack get no lightnings and so no rewards.
        if (MasterCommanderBase.Instance.ProgressManagerMain.HasUserPlayedAPack())
        {
            // A 2x2 board always gets exactly one lightning.
            if (board.visibleBoardWidth == 2 && board.boardHeight == 2)
            {
                numberOfLightnings = 1;
            }
            else
            {
                // Cumulative pick: with 0.8,0.15,0.05 a draw of 0.9 fails the first slot at 0.8,
                // passes the second at 0.95 and gives 2. If the values add up to less than 1 and
                // the draw is higher, the count stays 0.
                float randomNumber = UnityEngine.Random.Range(0.00f, 1.00f);
                float lightningAccumulator = 0;

                float[] probabilitiesForLightning = GetProbabilitiesForLightning(board.visibleBoardWidth * board.boardHeight);

                for (int i = 0; i < probabilitiesForLightning.Length; i++)
                {
                    float probabilityForThisAmount = probabilitiesForLightning[i];

                    if (randomNumber <= probabilityForThisAmount + lightningAccumulator)
                    {
                        numberOfLightnings = i + 1;
                        break;
                    }

                    lightningAccumulator += probabilityForThisAmount;
                }
            }
        }

        List<Point> coordinateList = new List<Point>();

        string coordString = string.Empty;
        // Up to 100 draws collect distinct cells, so a small board can yield fewer than requested.
        // Draws follow the seed, so their order must stay fixed for the stored coordinates to
        // match.
        for (int i = 0; addedCoords.Count < numberOfLightnings && i < 100; i++)
        {
            int x = UnityEngine.Random.Range(0, board.visibleBoardWidth);
            int y = UnityEngine.Random.Range(0, board.boardHeight);

            coordString = string.Empty + x + "-" + y;
            if (!addedCoords.ContainsKey(coordString))
            {
                Point coord = new Point(x, y);
                coordinateList.Add(coord);
                addedCoords[coordString] = true;
            }
        }


        //Check if any collected reward - if freespin is already collected, the reset - game designer decision
        if (coordinateList.Count == 3 && HintometerController.UserHasFilledHintometer == 1 && GetFreespinStatusUsed(level, coordinateList[0]))
        {
            // A free spin already taken on the first cell removes every reward for this level.
            coordinateList.Clear();
        }

        // Iterates a copy because matches are removed from the list during the loop.
        foreach (Point coord in new List<Point>(coordinateList))
        {
            if (GetLightningStatusUsed(level, coord)){
                coordinateList.Remove(coord);
            }
        }

        return coordinateList.ToArray();
    }


    /// <summary>
    /// Fallback with one range from size 0, giving up to three lightnings weighted 0.8, 0.15 and
    /// 0.05.
    /// </summary>
    private LightningsConfig GetDefaultLightningsConfig()
    {
        LightningsConfig config = new LightningsConfig();
        config.Enabled = true;
        Probability probability = new Probability();
        probability.FromSize = 0;            
        probability.Values = "0.8,0.15,0.05";
        config.Probabilities = new Probability[]{ probability };
        return config;
    }

    /**
         @return: floats of probabilities. First float is the probability for getting one lightning. Second probability for getting two lightning and so on.
     */
    public float[] GetProbabilitiesForLightning(int boardSize)
    {
        LightningsConfig lightningConfig = MasterCommanderBase.Instance.ABTestManager.GetLightningsConfig();
        // The A/B-test config is replaced entirely by the default when it is disabled or empty.
        if (!lightningConfig.Enabled || lightningConfig.Probabilities.Length == 0)
        {
            lightningConfig = GetDefaultLightningsConfig();
        }

        string probabilityValues = lightningConfig.Probabilities[0].Values;            
        // The last entry in array order whose FromSize is at most the board size wins: with
        // FromSize 0 and 16, a 4x5 board of 20 cells takes the second.
        for (int i = 0; i < lightningConfig.Probabilities.Length; i++){            
            Probability entry = lightningConfig.Probabilities[i];  
            if (boardSize >= entry.FromSize)
            {                
                 probabilityValues = entry.Values;
            }      
        }

        string[] valueTexts = probabilityValues.Split(',');
        float[] probabilities = new float[valueTexts.Length];
        for (int i = 0; i < valueTexts.Length; i++)
        {
            float value = StringToFloat(valueTexts[i]);
            // Values that fail to parse, are zero or are negative stay 0 in the array and keep
            // their slot's index.
            if (value > 0)
            {
                probabilities[i] = value;
            }
        }
        return probabilities;
    }

    public void SetLightningStatusUsed(Level level, Point coordinate)
    {
        string key = GetLightningKey(level, coordinate);
        PlayerPrefs.SetInt(key, 1);
    }

    public void SetFreespinStatusUsed(Level level, Point coordinate)
    {
        string key = GetFreespinKey(level, coordinate);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetLightningStatusUsed(Level level, Point coordinate)
    {
        Pack pack = data.GetLevelManager().GetPack(level.packId);
        string key = GetLightningKey(level, coordinate);
        // A missing key reads as 0, so an unset cell counts as unused.
        return PlayerPrefs.GetInt(key) == 1;
    }

    public bool GetFreespinStatusUsed(Level level, Point coordinate)
    {
        Pack pack = data.GetLevelManager().GetPack(level.packId);
        string key = GetFreespinKey(level, coordinate);
        return PlayerPrefs.GetInt(key) == 1;
    }

    private string GetLightningKey(Level level, Point coordinate)
    {
        string language = MasterCommanderBase.Instance.Localization.language.value;

        string packStr = "p" + level.packId;
        string levelStr = "l" + level.levelId;

        // Language en, pack 3, level 7 and cell (2,1) give en_p3_l7_2_1 followed by the year key.
        string key = language + "_" + packStr + "_" + levelStr + "_" + coordinate.x + "_" + coordinate.y + data.GetKeyForYear();

        return key;
    }

    private string GetFreespinKey(Level level, Point coordinate)
    {
        string language = MasterCommanderBase.Instance.Localization.language.value;

        string packStr = "p" + level.packId;
        string levelStr = "l" + level.levelId;

        string key = language + "_" + packStr + "_" + levelStr + "_" + coordinate.x + "_" + coordinate.y + data.GetKeyForYear();
        // The freespin suffix keeps a free spin and a lightning on the same cell tracked
        // separately.
        key += "freespin";

        return key;
    }

    private float StringToFloat(string value)
    {
        try
        {
            // Invariant culture makes 0.15 parse the same in any device locale; format and
            // overflow errors yield 0.
            return System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (System.FormatException)
        {
        }
        catch (System.OverflowException)
        {
        }

        return 0;
    }

    public bool IsAnimatingRewards()
    {
        return true;
    }
}
