/*
 * Shows a night-mode sprite on the sibling Image through overrideSprite and clears it on exit,
 * which restores the Image's own sprite. The nightMode flag makes repeated enter or exit calls do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class NightModeImage : MonoBehaviour
{
	public Sprite image;
	public Sprite retinaImage;

	private Image imageComponent;
	private bool nightMode;
	private bool retina;

	private void Start()
	{
		this.imageComponent = GetComponent<Image>();

		// The retina art is used only when it is assigned and the screen is exactly 1536 by 2048.
		if (this.retinaImage != null && Screen.width == 1536 && Screen.height == 2048)
			this.retina = true;
	}

	public void EnterNightMode()
	{
		if (!this.nightMode)
		{
			this.nightMode = true;
			if (this.retina)
				this.imageComponent.overrideSprite = this.retinaImage;
			else
				this.imageComponent.overrideSprite = this.image;
		}
	}

	public void ExitNightMode()
	{
		if (this.nightMode)
		{
			this.nightMode = false;
			this.imageComponent.overrideSprite = null;
		}
	}
}
