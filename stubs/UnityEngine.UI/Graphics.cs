// Stand-in for the engine's UI graphics (UnityEngine.UI): images and texts hold their values and
// draw nothing. The event system hit-tests graphics whose raycastTarget is set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        // The fade is not drawn: the renderer's alpha takes the target value at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public Sprite overrideSprite { get; set; }

        public bool preserveAspect { get; set; }

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        private static readonly Font defaultFont = new Font { name = "Arial" };
        private readonly TextGenerator generator = new TextGenerator();

        public string text { get; set; } = "";

        public Font font { get; set; } = defaultFont;

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; }

        public bool resizeTextForBestFit { get; set; }

        // Best fit is not measured: the generator reports the set font size.
        public TextGenerator cachedTextGenerator
        {
            get
            {
                generator.fontSizeUsedForBestFit = fontSize;
                return generator;
            }
        }
    }

    public class Shadow : UIBehaviour { }

    public class Outline : Shadow { }
}
