using UnityEngine;

namespace Fenlera {
    /// <summary>A component that tells how much time is left, as text to show.</summary>
    public abstract class TimerSource : MonoBehaviour
    {
        public abstract string GetTimeLeft();
    }
}
