using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Drives one answer tile's look and motion. Colours come from the active campaign when it isn't
/// the main one, falling back to the inspector colours. DOTween animates the colour pulses and a
/// squash bob.
/// </summary>
public class WB2AnswerTileController : MonoBehaviour {
	public Text text;
	public Image image;
	[HideInInspector]
	public string letter;
	/// <summary>
	/// Set by Bob and cleared by ResetScale, so further Bob calls during a running punch start no
	/// second punch.
	/// </summary>
	private bool isBobbing = false;
	public Color defaultColor;
	public Color highlightedColor;
	public Color blinkColor;
	private Sequence imageSequence;
	private Sequence textSequence;
	/// <summary>
	/// Seconds per colour step; a highlight runs four steps, 1.2 seconds in all.
	/// </summary>
	private float pulseDuration = .3f;

	void Awake() {
		// Replaces any Image assigned in the inspector with the one on this GameObject.
		image= GetComponent<Image>();
	}
	/// <summary>
	/// Each time the tile is enabled, image and text jump to the default colour with no tween.
	/// </summary>
	void OnEnable() {
		var c = GetTileDefaultColor();
		image.color = c;
		text.color = c;
	}
	public void KillTweens() {
		text.DOKill();
		image.DOKill();
		transform.DOKill();
		if(textSequence != null) {
			textSequence.Kill();
		}
		if(imageSequence != null) {
			imageSequence.Kill();
		}
	}
	public void ShowLetter(bool show) {
		// Text is refreshed from letter even when hidden, so a later show displays the current
		// value.
		text.text = letter;
		text.gameObject.SetActive(show);
	}
	public void Highlight(bool highlight) {
		if(highlight) {
			HighlightEnable();
		} else {
			HighlightDisable();

		}
	}
	void HighlightEnable() {
		var toColor = GetTileHighlightColor();
		var fromColor = GetTileDefaultColor();
		// The old sequence is killed first so two pulses don't drive the colour at once. Each new
		// one goes default, highlight, default, highlight and rests on highlight.
		if(imageSequence != null) {
			imageSequence.Kill();
		}
		imageSequence = DOTween.Sequence();
		imageSequence.Append(image.DOColor(fromColor, pulseDuration));
		imageSequence.Append(image.DOColor(toColor, pulseDuration));
		imageSequence.Append(image.DOColor(fromColor, pulseDuration));
		imageSequence.Append(image.DOColor(toColor, pulseDuration));

		if(textSequence != null) {
			textSequence.Kill();
		}
		textSequence = DOTween.Sequence();
		textSequence.Append(text.DOColor(fromColor, pulseDuration));
		textSequence.Append(text.DOColor(toColor, pulseDuration));
		textSequence.Append(text.DOColor(fromColor, pulseDuration));
		textSequence.Append(text.DOColor(toColor, pulseDuration));

	}
	void HighlightDisable() {
		var toColor = GetTileDefaultColor();
		// A pulse still running would end on the highlight colour.
		if(imageSequence != null) {
			imageSequence.Kill();
		}
		if(textSequence != null) {
			textSequence.Kill();
		}
		text.DOColor(toColor, pulseDuration);
		GetComponent<Image>().DOColor(toColor, pulseDuration);
	}
	public void Bob() {
		if(!isBobbing) {
			// Shrinks by 0.2 per axis over 0.25 s, with 4 vibrations and elasticity 0.5, then
			// ResetScale runs.
			transform.DOPunchScale(new Vector3(-0.2f, -0.2f, -0.2f), 0.25f, 4, 0.5f).OnComplete(ResetScale);
		}
		isBobbing = true;
	}

	void ResetScale() {
		// Zero duration sets scale to one at once.
		transform.DOScale(new Vector3(1, 1, 1), 0);
		isBobbing = false;
	}
	Color GetTileDefaultColor() {
		Color c;
		var dataContainer = Fenlera.Singleton<DataHolder>.Instance.ActiveCampaign;
		if(dataContainer != null && !dataContainer.IsMain()) {
			c = dataContainer.answerTileDefaultColor;
		} else {
			c = defaultColor;
		}
		// A campaign colour with alpha 0 counts as unset, so the inspector colour is used; the
		// highlight lookup below does the same.
		if(c.a == 0) {
			c = defaultColor;
		}
		return c;
	}
	Color GetTileHighlightColor() {
		Color c;
		var dataContainer = Fenlera.Singleton<DataHolder>.Instance.ActiveCampaign;
		if(dataContainer != null && !dataContainer.IsMain()) {
			c = dataContainer.answerTileHightlightColor;
		} else {
			c = highlightedColor;
		}
		if(c.a == 0) {
			c = highlightedColor;
		}
		return c;
	}
}
