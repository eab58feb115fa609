/*
 * Shows a store badge only when the A/B test manager reports the new store as enabled. The label
 * comes from the config through ServerLabel in upper case. The background uses the config's hex
 * colour when ColorHelper accepts it, and the inspector default otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using Syreza;
using TorroVel;

[Serializable]
public class BadgeConfig {
    public string Label;
    public string BackgroundColor = "#82CB55F";

    public override string ToString() {
        return string.Format("Label: {0} BackgroundColor: {1} ", Label, BackgroundColor);
    }
}

public class BadgeController : MonoBehaviour {
    [SerializeField] Text label;
    [SerializeField] Image backgroundImage;
    [SerializeField] Color defaultColor;


    void Start() {

    }

    public void Init(BadgeConfig config) {
        if (!Singleton<MasterCommanderBase>.Instance.ABTestManager.IsNewStoreEnabled())
        {
            gameObject.SetActive(false); //HIDE IF NEW STORE NOT ENABLED
            return;
        }
        
        // A null config leaves the badge visible with whatever text and colour it already had.
        if (config == null) {
            return;
        }

        label.text = ServerLabel.GetProperString(config.Label).ToUpper();

        if (ColorHelper.IsHexColorValid(config.BackgroundColor.Trim())) {
            backgroundImage.color = ColorHelper.HexToColor(config.BackgroundColor.Trim());
        }
        else {
            backgroundImage.color = defaultColor;
        }
    }

}
