/*
 * Drives one letter tile's look on the board: its letter text, its selected state with colour
 * fades and a press bounce, a pooled particle burst, and an attached hidden reward. Colours come
 * from the active campaign when it is not the main one, and fall back to the inspector colours
 * when that campaign colour has zero alpha. Awake must run before SetLetter or SetImageState,
 * because it caches the Text and RectTransform they use.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Core;
using System.Collections;
using PathologicalGames;
using Fenlera;

public class WB2TileController : MonoBehaviour
{
	public WB2TileData tileData;

	private RectTransform rectTransform;
	[SerializeField]
	private RectTransform letterTransform;
	[SerializeField]
	private Image image;
	private Text text;

	public Color defaultColor;
	public Color selectedColor;

	public Color defaultLetterColor;
	public Color selectedLetterColor;

	[SerializeField]
	private GameObject particleSystem;

	public bool selected;

	private Tweener currentTween;

	private IHiddenReward hiddenReward;
	public bool onBoard;
    public Point hiddenRewardCoord;

    [HideInInspector] public bool Selected
	{
		get { return selected; }
	}

	#region Unity methods

	private void Awake()
	{
		text = GetComponentInChildren<Text>();
		rectTransform = this.gameObject.transform as RectTransform;
	}

	/// <summary>
	/// Unity calls this when the tile is reparented. The letter area is sized to 60% of the tile
	/// and raised by 2% of its own height, so a 100x100 tile gets a 60x60 letter lifted 1.2 units.
	/// </summary>
	public void OnTransformParentChanged()
	{
		if (letterTransform != null && rectTransform != null)
		{
			letterTransform.sizeDelta = rectTransform.sizeDelta * 0.6f;
			letterTransform.localPosition = new Vector2(letterTransform.localPosition.x, letterTransform.sizeDelta.y * 0.02f);
		}
	}

	#endregion

	#region Animation

	public void StartParticles()
	{
		StartCoroutine(RunParticles());
	}

	public IEnumerator RunParticles()
	{
		// The spawned instance is parented to this tile so it follows the tile, and is despawned
		// back to its pool once its particles have died out.
		var particleSystemInstance = PoolManager.Pools["WordParticles"].Spawn(particleSystem, this.transform.position, Quaternion.identity).gameObject;
		particleSystemInstance.transform.SetParent(this.gameObject.transform);
		var particles = particleSystemInstance.GetComponent<ParticleSystem>();
		// This is a local scale, so it multiplies with the tile's own scale after parenting.
		float scale = 5;
		particles.transform.localScale = new Vector3(scale, scale, scale);
		particles.Play();

		yield return new WaitForSeconds(0.5f);
		particles.Stop();

		// Waiting one start lifetime after Stop lets the particles already emitted fade out before
		// the instance goes back to the pool.
		yield return new WaitForSeconds(particles.startLifetime);
		PoolManager.Pools["WordParticles"].Despawn(particleSystemInstance.transform);
	}

	#endregion

	public void Reset()
	{
		SetSelected(false, false);
	}

	#region Tile

	public void SetLetter(string letter)
	{
		text.text = letter;
	}

	/// <summary>
	/// Only selecting plays the push bounce; deselecting just returns the colours to their
	/// defaults.
	/// </summary>
	public void SetSelected(bool selected, bool animate = true)
	{
		this.selected = selected;
		SetImageState(selected, animate);
		
		if( selected )
		{
				AnimatePush();
		}
	}

	public void SetImageState(bool selected, bool animate = true)
	{
		if (image != null)
		{
			Color color = selected ? GetTileHighlightColor() : GetTileDefaultColor();
			Color textColor = selected ? GetTileTextHighlightColor() : GetTileTextDefaultColor();

			if (animate)
			{
				// Running colour tweens are killed first so an earlier fade cannot keep overriding
				// the new target colour.
				image.DOKill();
				text.DOKill();
				image.DOColor(color, 0.25f).SetEase(DG.Tweening.Ease.OutBack);
				text.DOColor(textColor, 0.25f).SetEase(DG.Tweening.Ease.OutBack);
			}
			else
			{
				image.DOKill();
				text.DOKill();
				image.color = color;
				text.color = textColor;
			}
		}
	}

	public void SetDefaultColors()
	{
		image.color = GetTileDefaultColor();
		text.color = GetTileTextDefaultColor();
	}

	public void SetScale(float scale, bool animate = false)
	{
		// Killing currentTween first stops a pending push bounce from overriding the scale set
		// here.
		currentTween.Kill();

		if (animate)
		{
			currentTween = this.transform.DOScale(scale, 0.1f);
		}
		else
		{
			this.transform.localScale = Vector2.one * scale;
		}
	}

	/// <summary>
	/// The tile shrinks to 94% in 0.1s, then on completion grows back to full size in 0.15s with an
	/// OutBack overshoot. The second tween replaces currentTween, so a later Kill stops whichever
	/// phase is running.
	/// </summary>
	private void AnimatePush()
	{
		currentTween.Kill();
		currentTween = this.transform.DOScale(0.94f, 0.1f);
		currentTween.easeOvershootOrAmplitude = 2.5f;
		currentTween.OnComplete(() =>
		{
			currentTween = this.transform.DOScale(1f, 0.15f).SetEase(DG.Tweening.Ease.OutBack);
			currentTween.easeOvershootOrAmplitude = 2.5f;
		});
	}

	private Color GetTileDefaultColor()
	{
		Color color;

		DataContainer campaign = DataHolder.Instance.ActiveCampaign;

		if(campaign != null && !campaign.IsMain()) {
			color = campaign.tileDefaultColor;
		} else {
			color = defaultColor;
		}

		// A campaign colour with zero alpha counts as unset and falls back to the inspector
		// colour. The three getters below follow the same rule.
		if (color.a == 0) color = defaultColor;

		return color;
	}

	private Color GetTileHighlightColor()
	{
		Color color;

		DataContainer campaign = DataHolder.Instance.ActiveCampaign;

		if(campaign != null && !campaign.IsMain()) {
			color = campaign.tileHightlightColor;
		} else {
			color = selectedColor;
		}

		if (color.a == 0) color = selectedColor;

		return color;
	}

	private Color GetTileTextDefaultColor()
	{
		Color color;

		DataContainer campaign = DataHolder.Instance.ActiveCampaign;

		if(campaign != null && !campaign.IsMain()) {
			color = campaign.tileTextDefaultColor;
		} else {
			color = defaultLetterColor;
		}

		if (color.a == 0) color = defaultLetterColor;

		return color;
	}

	private Color GetTileTextHighlightColor()
	{
		Color color;

		DataContainer campaign = DataHolder.Instance.ActiveCampaign;

		if(campaign != null && !campaign.IsMain()) {
			color = campaign.tileTextHightlightColor;
		} else {
			color = selectedLetterColor;
		}

		if (color.a == 0) color = selectedLetterColor;

		return color;
	}

	#endregion

	#region Hidden rewards

	public bool HasHiddenReward()
	{
		return (this.hiddenReward != null);
	}

	public IHiddenReward GetHiddenReward()
	{
		return this.hiddenReward;
	}

	/// <summary>
	/// The reward is stored with its board coordinate, but HasHiddenReward checks only the reward,
	/// not the coordinate.
	/// </summary>
	public void SetHiddenReward(IHiddenReward hiddenReward, Point point)
	{
		this.hiddenReward = hiddenReward;
	    this.hiddenRewardCoord = point;
	}
	#endregion
}
