using UnityEngine;

namespace Fenlera {
    /// <summary>A screen the pack-completed animation flies its tick to.</summary>
    public interface IPackCompletedTarget
    {
        Transform GetTickTransform();
    }
}
