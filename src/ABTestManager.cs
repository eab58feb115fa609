/*
 * Reads remote client properties through Common.GetClientProperty and returns typed feature flags,
 * integer settings and the lightnings config. Each read falls back to a default when the property
 * is absent: false for flags and -1 for integers.
 */
using UnityEngine;
using System;

public class ABTestManager : MonoBehaviour
{
    public static string setting_lightning
    {
        get { return "LightningsConfig"; }
    }

    void Start()
    {
    }

    public bool IsNewStoreEnabled()
    {
        return Common.GetClientProperty("NewStoreEnabled", false);
    }

    public LightningsConfig GetLightningsConfig()
    {
        LightningsConfig lightningsConfig = Common.GetClientProperty<LightningsConfig>(setting_lightning, new LightningsConfig());
        return lightningsConfig;
    }

    void NotifyIfEnabled(string setting, Action onAction)
    {
        if (IsEnabled(setting) && onAction != null) onAction();
    }

    void NotifyWithIntValue(string setting, Action<int> onAction)
    {
        int value = GetIntValue(setting);
        // -1 is GetIntValue's default for a missing setting, so only values of zero or more reach
        // the callback.
        if (value > -1 && onAction != null) onAction(value);
    }

    public int GetIntValue(string setting)
    {
        return Common.GetClientProperty(setting, -1);
    }

    public bool IsEnabled(string setting)
    {
        return Common.GetClientProperty(setting, false);
    }

    int StringToInt(string value)
    {
        int intValue;
        // TryParse sets intValue to 0 when parsing fails, so both return paths give 0 for
        // unparsable text.
        if(Int32.TryParse(value, out intValue))
        {
            return intValue;
        }
        return intValue;
    }
}
