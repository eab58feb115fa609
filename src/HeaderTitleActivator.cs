/*
 * Switches the header between the logo and the level title as the ViewController on this object
 * shows or hides. Hiding brings the logo back only in the main campaign and always deactivates the
 * title, and showing swaps them the other way.
 */
using UnityEngine;
using DG.Tweening;
using Fenlera;
using Syreza;

public class HeaderTitleActivator : MonoBehaviour {

	public GameObject logo;

	public GameObject levelTitle;

	/// <summary>
	/// The view controller on this object, whose show and hide events switch the header.
	/// </summary>
	protected ViewController viewController;

	private void Awake() {
		viewController = GetComponent<ViewController>();
	}

	/// <summary>
	/// Subscribing here relies on Awake having already fetched the controller.
	/// </summary>
	private void Start() {
		viewController.OnWillShow += OnWillShow;
		viewController.OnWillHide += OnWillHide;
	}

	protected virtual void OnWillHide() {
		if(DataHolder.Instance.ActiveCampaign.IsMain())
		{
			logo.CustomActivate(true, 0.25f);
		}
		levelTitle.CustomActivate(false);
	}
	
	public virtual void OnWillShow() {
		logo.CustomActivate(false);
		levelTitle.CustomActivate(true, 0.25f);
	}

	public void ShowLogo(bool show)
	{
		logo.CustomActivate(show);
	}
}
