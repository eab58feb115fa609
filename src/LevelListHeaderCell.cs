/*
 * Header cell for a pack's level list. It shows the first icon for the pack's category and the
 * pack's tidy name in upper case. It also scales its icon, name and description in and out with
 * DOTween tweens.
 */
using UnityEngine;
using Tacticsoft;
using UnityEngine.UI;
using System.Globalization;
using System;
using Syreza;
using DG.Tweening;

public class LevelListHeaderCell : TableViewCell 
{
	public Image icon;
	/// <summary>
	/// Inside this class, this field hides the inherited Object.name.
	/// </summary>
	public Text name;
	public Text description;

	public void UpdateFields(Pack pack)
	{
		Sprite[] icons = Fenlera.Singleton<IconsManager>.Instance.GetIconsForCategory (pack.name);
		// If the category has no icons, the icon keeps the sprite it already had.
		if (icons != null && icons.Length > 0) 
		{
			icon.sprite = icons [0];
		}

		name.text = pack.GetTidyPackName().ToUpper();
	}

	/// <summary>
	/// Lower-cases the text first because TextInfo.ToTitleCase leaves all-uppercase words
	/// unchanged; the result depends on the current culture.
	/// </summary>
	public string ToTitleCase(string str)
	{
		return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());
	}

	/// <summary>
	/// Each element snaps to scale zero and then grows to 1. The icon starts 0.1 s after the text,
	/// runs 0.4 s instead of 0.2 s, and overshoots more (1.5 instead of 1).
	/// </summary>
	public void AnimateIn(float delay)
	{
		icon.transform.localScale = Vector2.zero;
		icon.transform.DOScale (1, 0.4f).SetDelay (delay + 0.1f).SetEase (Ease.OutBack).easeOvershootOrAmplitude = 1.5f;

		name.transform.localScale = Vector2.zero;
		name.transform.DOScale (1, 0.2f).SetDelay (delay).SetEase (Ease.OutBack).easeOvershootOrAmplitude = 1f;

		description.transform.localScale = Vector2.zero;
		description.transform.DOScale (1, 0.2f).SetDelay (delay).SetEase (Ease.OutBack).easeOvershootOrAmplitude = 1f;
	}

	/// <summary>
	/// All three elements snap to full scale, then shrink to zero over 0.15 s with an InBack ease
	/// after the same delay.
	/// </summary>
	public void AnimateOut(float delay)
	{
		icon.transform.localScale = Vector2.one;
		icon.transform.DOScale (0, 0.15f).SetDelay (delay).SetEase (Ease.InBack).easeOvershootOrAmplitude = 1f;

		name.transform.localScale = Vector2.one;
		name.transform.DOScale (0, 0.15f).SetDelay (delay).SetEase (Ease.InBack).easeOvershootOrAmplitude = 1f;

		description.transform.localScale = Vector2.one;
		description.transform.DOScale (0, 0.15f).SetDelay (delay).SetEase (Ease.InBack).easeOvershootOrAmplitude = 1f;
	}
}
