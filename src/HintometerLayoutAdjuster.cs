/*
 * Makes room for the hintometer when a client property enables it. It grows the header, shows the
 * meter and its background, pulls the listed views down from the top and lowers the board word
 * text.
 */
using UnityEngine;

public class HintometerLayoutAdjuster : MonoBehaviour {

    [SerializeField] private RectTransform[] adjustDownViewControllers;
    [SerializeField] private GameObject hintometerGameObject;
    [SerializeField] private GameObject hintometerBackgroundGameObject;
    [SerializeField] private RectTransform headerRectTransform;
    [SerializeField] private RectTransform boardWordTextTransform;

    public static string setting_hintometerGroup {
        get {
            return "HintometerGroupAndroid";
        }
    }
    public static int DefaultSpinnerGroup { get { return 1; } }

    public static bool IsHintometerEnabled()
    {
        // Any group of 0 or more enables the meter, and -1 or less disables it;
        // DefaultSpinnerGroup, 1, is passed as the fallback.
        return Common.GetClientProperty(setting_hintometerGroup, DefaultSpinnerGroup) > -1;
    }

    public static int GetSpinnerRewardGroup()
    {
        return Common.GetClientProperty(setting_hintometerGroup, DefaultSpinnerGroup);
    }

	void Start () {
        OnHintometerEnabled(GetSpinnerRewardGroup());
    }

    public void OnHintometerEnabled(int spinnerRewardGroup) {
        if (IsHintometerEnabled()) {
            ShowHintometer();
            AdjustDownViewControllers();
            // Lowers the text by 14 world units; each call moves it a further 14.
            boardWordTextTransform.position = new Vector3(boardWordTextTransform.position.x, boardWordTextTransform.position.y - 14, boardWordTextTransform.position.z);
        }
    }

    private void ShowHintometer() {
        headerRectTransform.sizeDelta = new Vector2(headerRectTransform.sizeDelta.x, 185);
        hintometerGameObject.SetActive(true);
        hintometerBackgroundGameObject.SetActive(true);
    }

    private void AdjustDownViewControllers() {
        float offsetMax = -164f;
        for(int i = 0; i < adjustDownViewControllers.Length; i++) {
            RectTransform rect = adjustDownViewControllers[i];
            // Puts the top edge 164 units below its top anchor and the bottom edge on its bottom
            // anchor, keeping the x offsets.
            rect.offsetMax = new Vector2(rect.offsetMax.x, offsetMax);
            rect.offsetMin = new Vector2(rect.offsetMin.x, 0);
        }
    }
}
