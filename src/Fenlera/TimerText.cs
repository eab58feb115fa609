using UnityEngine;
using UnityEngine.UI;

namespace Fenlera {
    /// <summary>Shows the time left of the TimerSource beside it in the Text beside it, following the clock.</summary>
    public class TimerText : MonoBehaviour
    {
        private Text text;
        private TimerSource source;

        void Awake()
        {
            text = GetComponent<Text>();
            source = GetComponent<TimerSource>();
        }

        void Update()
        {
            text.text = source.GetTimeLeft();
        }
    }
}
