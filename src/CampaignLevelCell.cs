/*
 * Shows one day of a campaign as a cell in the grid. Init looks up the level by its index in pack
 * 0, then paints the cell from two facts: whether the level is completed, and where its day falls
 * relative to today. Days are counted as the start date's day of year plus an offset, so level n
 * falls on start day + n. StartLevel only forwards to CampaignView on the level's own day, or on
 * any day outside production. The grid calls RunCompleteAnimation after a level is won, and the
 * cell repaints itself when the app resumes.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using System;

using Syreza;

public class CampaignLevelCell : MonoBehaviour
{
    public Image bgImage;
    public Image completedBG;
    public Image completedStateImage;

    public Sprite completedSprite;
    public Sprite missedOutSprite;

    public Color completedColor;
    public Color missedColor;

    public WBText dayText;

    private Level level;
    private CampaignView campaignView;

    public void Init(int levelId, CampaignView campaignView)
    {
        Level level = DataHolder.Instance
                                .ActiveCampaign
                                .GetLevelManager()
                                .GetLevelInPack(0, levelId);

        this.level = level;
        this.campaignView = campaignView;

        UpdateState();
    }

    /// <summary>
    /// In production, tapping a past or future day does nothing. The check uses the same day
    /// counting as UpdateState.
    /// </summary>
    public void StartLevel()
    {
        int currentDoY = DayOfYearToday();
        int levelDoY = DayForLevel(level.levelId);

        if(currentDoY == levelDoY || BuildEnvironment.Get_IsProduction() == false)
            campaignView.StartGame(level.levelId);
    }

    /// <summary>
    /// Resuming from the background recomputes today, so a cell can move from today to past without
    /// the grid being rebuilt.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if(isPaused == false)
            UpdateState();
    }

    /// <summary>
    /// After a 0.25 s delay the background tweens to the completed colour. The completed badge then
    /// grows from zero scale with an overshooting ease. A punch scale on the background runs on the
    /// same delay, and UpdateState later resets that scale to one.
    /// </summary>
    public void RunCompleteAnimation()
    {
        bgImage.DOColor(campaignView.GetCompletedColor(), 0.5f)
               .SetDelay(0.25f)
               .OnComplete(() => {

                   completedBG.transform.localScale = Vector3.zero;

                   completedBG.enabled = true;
                   completedStateImage.enabled = true;

                   completedBG.color = completedColor;
                   completedStateImage.sprite = completedSprite;

                   completedBG.transform.DOScale(Vector3.one, 0.2f)
                              .SetEase(Ease.OutBack)
                              .easeOvershootOrAmplitude = 2.2f;
               });

        bgImage.transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0), 0.25f, 10, 1f)
               .SetDelay(0.25f);
    }

    /// <summary>
    /// Completion is read under the campaign's year key and this level's id. For example, with a
    /// start on day 335 and today at 337, level 2 is today, level 1 is past and level 5 is future.
    /// </summary>
    private void UpdateState()
    {
        bool completed = DataHolder.Instance
                                   .ActiveCampaign
                                   .GetProgressManager()
                                   .GetIsCampaignLevelCompleted(DataHolder.Instance.ActiveCampaign.GetKeyForYear(), level.levelId);

        int doyToday = DayOfYearToday();
        int doyLevel = DayForLevel(level.levelId);

        dayText.ForceSetText((level.levelId + 1).ToString());

        // Both badge images start enabled. Only the today-not-completed branch and the future
        // branch turn them off.
        completedBG.enabled = true;
        completedStateImage.enabled = true;

        // This check stands outside the chain below. A past completed day matches none of the
        // later branches, so the paint set here stays.
        if (doyLevel < doyToday && completed)
        {
            completedBG.color = completedColor;
            bgImage.color = campaignView.GetCompletedColor();
            completedStateImage.sprite = completedSprite;
        }

        if (doyLevel < doyToday && !completed)
        {
            completedBG.color = missedColor;
            bgImage.color = campaignView.GetMissedOutColor();
            completedStateImage.sprite = missedOutSprite;
        }
        else if (doyLevel == doyToday && completed)
        {
            completedBG.color = completedColor;
            bgImage.color = campaignView.GetCompletedColor();
            completedStateImage.sprite = completedSprite;
        }
        else if (doyLevel == doyToday && !completed)
        {
            // Today's unplayed cell shows only the today colour, with no badge.
            completedBG.color = missedColor;
            bgImage.color = campaignView.GetTodayColor();

            completedBG.enabled = false;
            completedStateImage.enabled = false;
        }
        else if (doyLevel > doyToday)
        {
            Color futureColor = campaignView.GetFutureColor();
            // Future days use the future colour at 30% alpha.
            bgImage.color = new Color(futureColor.r, futureColor.g, futureColor.b, 0.3f);

            completedBG.enabled = false;
            completedStateImage.enabled = false;
        }

        // Undoes any scale left behind by the punch tween in RunCompleteAnimation.
        bgImage.transform.localScale = Vector3.one;
    }

    private int DayOfYearToday()
    {
        // Counted on from the start's day of the year, so a campaign that runs over New Year keeps counting.
        return DayOfYearStart() + (DateTime.Now.Date - DataHolder.Instance.ActiveCampaign.StartDate().Date).Days;
    }

    /// <summary>
    /// The start date's day of year, from 1 to 366, anchors both today's day number and each
    /// level's day number.
    /// </summary>
    private int DayOfYearStart()
    {
        return DataHolder.Instance.ActiveCampaign.StartDate().DayOfYear;
    }

    /// <summary>
    /// Level 0 falls on the start day itself.
    /// </summary>
    private int DayForLevel(int levelId)
    {
        return DayOfYearStart() + levelId;
    }
}
