/*
 * Drives a skip-level button whose cooldown, in minutes, comes from the "SkipLevelCooldown" client
 * property; a value of -1, or no property, hides the button. Skipping completes the current level,
 * records the time in PlayerPrefs and logs an event. Until the cooldown ends, the button shows a
 * grey background and a countdown, which refreshes every 0.2 s through a coroutine that calls
 * UpdateState again. AdjustPosition shrinks the timer font to fit the button width and places the
 * timer once, in Awake, measuring whatever text the timer holds at that moment.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Fenlera;
using Syreza;
using TorroVel;
using System;

public class SkipLevelController : MonoBehaviour {

    /// <summary>
    /// PlayerPrefs key for the last skip time, stored as the text of DateTime.ToBinary.
    /// </summary>
    const string skippedLevelKey = "skippedLevelDate";
    const string SkipLevelCooldownKey = "SkipLevelCooldown";

    public Text text;
    public Text timerText;
    public Image bgImage;

    public WB2GameController gameController;

    /// <summary>
    /// Button width measured in Awake; AdjustPosition fits the timer text into it.
    /// </summary>
    int maxWidth;

    // Awake, not Start: OnEnable hides the button until the settings name a cooldown, and a hidden
    // object never starts, so the settings listener has to be registered before that.
    void Awake()
    {
        RectTransform rectTransform = (RectTransform)this.transform;
        maxWidth = (int)rectTransform.GetRealSizeForRectTransform().x;
        
        AdjustPosition();

        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests(
            delegate (System.Type request, Response response)
            {
                UpdateState();
            },
            typeof(RequestSettings));

        UpdateState();
    }

    void OnEnable()
    {
        UpdateState();
    }

    public void UpdateState ()
    {
        bool skipLevelActive =  SkipLevelActive();
        this.gameObject.SetActive(skipLevelActive);

        if (skipLevelActive)
        {
            if (CanSkipLevel())
            {
                this.bgImage.color = Color.white;
                this.timerText.gameObject.SetActive(false);
                this.text.gameObject.SetActive(true);
                this.text.text = Fenlera.Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString("skip_level").ToUpper();
                
            }
            else
            {
                // The grey, partly transparent background marks the cooldown state.
                this.bgImage.color = new Color(.85f, .85f, .85f, .7f);
                this.timerText.gameObject.SetActive(true);
                this.text.gameObject.SetActive(false);


                string hms = CreateTimerStringFromSeconds(CoolDownSecondsLeft());
                
                this.timerText.text = hms;
                this.timerText.resizeTextForBestFit = false;
                // Stops any earlier refresh coroutine so only one countdown loop runs at a time.
                this.StopAllCoroutines();
                this.StartCoroutine(UpdateWithDelay());
            }
        }
    }
    
    string CreateTimerStringFromSeconds(int seconds)
    {
       
        // For example, 3725 seconds gives "01:02:05". Only the Hours part is printed, so whole
        // days are not shown.
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        
        string answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                            t.Hours,
                            t.Minutes,
                            t.Seconds);
        return answer;
    }

    IEnumerator UpdateWithDelay()
    {
        yield return new WaitForSeconds(0.2f);
        UpdateState();
    }

    public void SkipLevel ()
    {
        if (CanSkipLevel())
        {
            Level level = gameController.GetCurrentLevel();
            // For example, pack 2 and level 7 give 207 as the logged level index.
            int levelIndex = level.packId * 100 + level.levelId;
            gameController.LevelCompleted(true);
            // ToBinary keeps the local kind, so FromBinary in CoolDownSecondsLeft restores a local
            // time that can be compared with DateTime.Now.
            PlayerPrefs.SetString(skippedLevelKey, DateTime.Now.ToBinary().ToString());
            VelronoEvents.LogEvent(VelronoEventType.GuiInteraction, "SkipLevel", string.Empty + levelIndex);
        }

        UpdateState();


    }


    int CoolDownSecondsLeft()
    {

        int coolDownMinutes = CoolDownMinutes();

        string binaryDate = PlayerPrefs.GetString(skippedLevelKey, string.Empty);

        // With no recorded skip the result is -1, which CanSkipLevel treats as no cooldown.
        if (binaryDate == string.Empty)
        {
            return -1;
        }

        long binaryDateLong = System.Convert.ToInt64(binaryDate);

        // For example, a skip at 10:00 with a 30-minute cooldown leaves 600 seconds at 10:20.
        // After 10:30 the value is zero or negative.
        DateTime cooldownEndDate = DateTime.FromBinary(binaryDateLong).AddMinutes(coolDownMinutes);
        DateTime now = DateTime.Now;
        
        double totalSeconds = (cooldownEndDate - now).TotalSeconds;

        // The cast truncates toward zero, so 0.9 s left becomes 0 and skipping is allowed.
        return (int)totalSeconds;
    }

    static int CoolDownMinutes ()
    {
        return Common.GetClientProperty(SkipLevelCooldownKey, -1);
    }

    public static bool SkipLevelActive()
    {
        int coolDownMinutes = CoolDownMinutes();

        // Any value other than -1, including 0, makes the feature active.
        return (coolDownMinutes == -1) ? false : true;
    }

    bool CanSkipLevel ()
    {
        if (!SkipLevelActive())
        {
            return false;
        }

        int coolDownSecondsLeft = CoolDownSecondsLeft();

        if (coolDownSecondsLeft > 0)
        {
            return false;
        }

        return true;
    }

    void AdjustPosition()
    {
        int widthMargin = 38;
        float timerWidth = this.GetTimerWidth();
        
        // Lowers the font size one step at a time until the measured timer fits within maxWidth
        // minus the 38-unit margin, or the loop ends.
        for (int i = this.timerText.fontSize; i > 0; i--)
        {
            if (timerWidth > maxWidth-widthMargin)
            {
                this.timerText.fontSize--;
                timerWidth = this.GetTimerWidth();
            }
            else
                break;
        }

        // For example, maxWidth 200, timer width 100 and margin 38 give x = 50 - 50 - 19 = -19.
        Vector2 pos = new Vector2(((maxWidth - timerWidth) * 0.5f) - ( timerWidth * 0.5f) - (widthMargin*.5f)
            , this.timerText.transform.localPosition.y);
        this.timerText.gameObject.transform.localPosition = pos;

    }

    float GetTimerWidth()
    {
        int width = (int)this.GetTextWidth(this.timerText);
        return width;
    }

    float GetTextWidth(Text t)
    {
        // Estimates the rendered width with the IMGUI GUIStyle.CalcSize, using the Text's font,
        // size and style with no wrapping.
        GUIStyle myStyle = new GUIStyle();
        myStyle.wordWrap = false;
        myStyle.font = t.font;
        myStyle.fontSize = t.fontSize;
        myStyle.fontStyle = t.fontStyle;
        GUIContent content = new GUIContent(t.text);
        return myStyle.CalcSize(content).x;
    }

}
