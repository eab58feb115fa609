using UnityEngine;

namespace Fenlera {
    /// <summary>Sizes of laid-out rect transforms.</summary>
    public static class RectTransformExtensions
    {
        /// <summary>The rect's size after layout (anchors and parent size applied), not its sizeDelta.</summary>
        public static Vector2 GetRealSizeForRectTransform(this RectTransform rectTransform)
        {
            return rectTransform.rect.size;
        }
    }
}
