/*
 * Drives a sound toggle from the stored sound setting. On enable it shows the saved state and
 * applies the volume. Setting SoundOn sets the listener volume to 0.75 or 0, swaps the on and off
 * labels when both are assigned, and saves the choice.
 */
using UnityEngine;
using UnityEngine.UI;

using Fenlera;
using Syreza;

[RequireComponent(typeof(Toggle))]
public class SoundController : MonoBehaviour
{
    Toggle soundToggle;
    private float maxVolume = 0.75f;

    public Text on;
    public Text off;

    public bool SoundOn
    {
        get
        {
            return UserProperties.Instance.settings.soundOn;
        }
        set
        {
            AudioListener.volume = value ? maxVolume : 0;

            if(on != null && off != null)
            {
                on.gameObject.SetActive(value);
                off.gameObject.SetActive(!value);
            }

            UserProperties.Instance.settings.soundOn = value;
            UserProperties.Instance.Save();
        }
    }

    protected void Awake()
    {
        soundToggle = GetComponent<Toggle>();
    }

    protected void OnEnable()
    {
        soundToggle.isOn = SoundOn;
        AudioListener.volume = SoundOn ? maxVolume : 0;
    }
}
