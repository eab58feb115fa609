using UnityEngine;

namespace Fenlera {
    /// <summary>Base of the framework's behaviours; it declares no messages, so subclasses own Start and the rest.</summary>
    public class MonoBehaviourBase : MonoBehaviour
    {
    }
}
