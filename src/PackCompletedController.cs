/*
 * Plays the pack- or level-completed animation. Show resets the icon and header, then fills them
 * for the main campaign (category icon plus a pack image that flips into a tick) or for another
 * campaign (collectable sprite and level number), and starts StartAnimation. That coroutine
 * sequences DOTween tweens between fixed waits: scale up, an optional flip, fade the header, then
 * shrink the icon and move it onto the tick transform supplied by the static packCompletedTarget.
 * GetTotalDuration sums the same waits for callers that need to time what follows.
 */
using System.Collections;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class PackCompletedController : MonoBehaviour {
    /// <summary>
    /// Static, so one target serves every instance; it must be set through SetPackCompletedTarget
    /// before the coroutine reads it.
    /// </summary>
    private static IPackCompletedTarget packCompletedTarget;

    [SerializeField]
    private WBText header;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image packImage;
    [SerializeField]
    private Sprite tickSprite;
    [SerializeField]
    private Sprite packBackgroundSprite;
    [SerializeField]
    private CampaignCollectableHelper campaignCollectableHelper;
    [SerializeField]
    private ParticleSystem campaignCollectableParticleSystem;
    /// <summary>
    /// Durations in seconds; GetTotalDuration adds up the ones used as coroutine waits, so changing
    /// those changes the total.
    /// </summary>
    float scaleUpDuration = 0.4f;
    float pauseDuration = 0.95f;
    float flippedPauseDuration = 1f;
    float flippedPauseDuration2 = 0.75f;
    float scaleDownDuration = 0.5f;
    float tickShowDuration = 0.3f;
    float hintAnimationDuration = 0.8f;
    float hintShowDuration = 0.4f;
    float toZeroDuration = 0.4f;
    float scaleUpDelay = 0.1f;
    float flipDelay = 0.25f;
    float iconMaxScale = 1.3f;
    Transform tickTarget;
    /// <summary>
    /// Captured in Start and restored by Reset, so each run begins at the layout position even
    /// after MoveIconToTarget moved the icon.
    /// </summary>
    Vector3 iconOrigPos;
    Pack currentPack;
    void Start() {
        iconOrigPos = icon.transform.localPosition;
    }
    /// <summary>
    /// The pack comes from the passed data, while the main-or-not choice reads the active campaign
    /// through Data(). level is used only in the non-main header.
    /// </summary>
    public void Show(DataContainer data, int packId, int level = 0) {
        currentPack = data.GetLevelManager().GetPack(packId);
        // Must come before the sprite assignments below, because Reset clears icon.sprite and
        // hides packImage.
        Reset();
        if (Data().IsMain()) {
            packImage.gameObject.SetActive(true);
            icon.sprite = Singleton<IconsManager>.Instance.GetIconForCategory(currentPack.name);
            string packSolvedText = Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString("level_pack_solved");
            header.ForceSetText(string.Format(packSolvedText, currentPack.categoryLocalized.ToUpper()));
        }
        else {
            icon.sprite = Singleton<DataHolder>.Instance.ActiveCampaign.GetCollectableSprite();
            string campaignLevelText = string.Format(Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString("campaign_level_completed"), level);
            header.ForceSetText(campaignLevelText);
        }
        SetVisible(true);
        StartCoroutine(StartAnimation());
    }
    DataContainer Data() {
        return Singleton<DataHolder>.Instance.ActiveCampaign;
    }
    IEnumerator StartAnimation() {
        ScaleUp();
        ScaleUpHeader();
        // Scale-up plus its delay, then flipDelay: the flip starts 0.75 s in.
        yield return new WaitForSeconds(scaleUpDuration + scaleUpDelay);
        yield return new WaitForSeconds(flipDelay);
        if (Data().IsMain()) {
            StartFlip();
        }
        // Covers the two half-flips of 0.25 s each, which run alongside this wait.
        yield return new WaitForSeconds(flippedPauseDuration);
        // The tick transform is read only now, just before the flight steps that need it.
        tickTarget = packCompletedTarget.GetTickTransform();
        ScaleHeaderToZero();
        yield return new WaitForSeconds(flippedPauseDuration2);
        ScaleIconToTarget();
        MoveIconToTarget();
    }
    void ScaleUp() {
        icon.transform.DOScale(new Vector3(iconMaxScale, iconMaxScale, iconMaxScale), scaleUpDuration).SetEase(Ease.OutBack);
    }
    void ScaleUpHeader() {
        header.DOFade(1, 0);
        header.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack, 1.3f, 0.25f);
    }
    void StartFlip() {
        float flippedScale = 0f;
        // First half of the flip squashes X to zero. ChangeImageAndFinishFlip then swaps in the
        // tick and expands back, so the sprite change happens at zero width.
        icon.transform.DOScaleX(flippedScale, scaleDownDuration / 2).SetDelay(0).SetEase(Ease.InBack, 1.1f, 0.25f).OnComplete(ChangeImageAndFinishFlip);
    }
    void ChangeImageAndFinishFlip() {
        icon.sprite = tickSprite;
        icon.color = Color.white;
        packImage.gameObject.SetActive(false);
        icon.transform.DOScaleX(iconMaxScale, scaleDownDuration / 2).SetEase(Ease.OutBack, 1.1f, 0.25f);
    }
    void ScaleIconToTarget() {
        float sizeX = (icon.transform as RectTransform).sizeDelta.x;
        // Target width over icon width, so the icon ends at the tick's size: a 200-wide icon and a
        // 50-wide tick give 0.25. Both transforms must be RectTransforms.
        float scaleMod = (tickTarget as RectTransform).sizeDelta.x / sizeX;
        icon.transform.DOScale(new Vector3(scaleMod, scaleMod, scaleMod), toZeroDuration).SetEase(Ease.InBack)
            .OnComplete(() => {
                if (!Singleton<DataHolder>.Instance.ActiveCampaign.IsMain()) {
                    campaignCollectableHelper.UpdateCollectablesAmount();
                    campaignCollectableParticleSystem.Play();
                }
            });
    }
    void MoveIconToTarget() {
        // Keeps the icon's own z, so only x and y move toward the tick.
        icon.transform.DOMove(new Vector3(tickTarget.position.x, tickTarget.position.y, icon.transform.position.z), toZeroDuration).SetEase(Ease.InBack);
    }
    void ScaleHeaderToZero() {
        header.DOFade(0, 0.25f);
    }
    public float GetTotalDuration() {
        // 0.4 + 0.1 + 0.25 + 1 + 0.75 + 0.4 = 2.9 s; the final scale and move tweens run in
        // parallel, so toZeroDuration counts once.
        float totalDuration = scaleUpDuration + scaleUpDelay + flipDelay +
            flippedPauseDuration + flippedPauseDuration2 + toZeroDuration;
        return totalDuration;
    }
    public void SetVisible(bool visible) {
        // Visibility is set only through CanvasGroup alpha, so a CanvasGroup must be on this
        // object.
        GetComponent<CanvasGroup>().alpha = visible ? 1 : 0;
    }
    void Reset() {
        icon.transform.localScale = Vector3.zero;
        header.transform.localScale = Vector3.zero;
        icon.sprite = null;
        packImage.gameObject.SetActive(false);
        icon.transform.localPosition = iconOrigPos;
    }
    public static void SetPackCompletedTarget(IPackCompletedTarget target) {
        packCompletedTarget = target;
    }
}
