/*
 * Drives the background blur behind modal views, using either the static FullScreenBlur or the
 * animated FullScreenAnimatedBlur on the same GameObject depending on blurAndZoom. Showing
 * captures and blurs the background, and hiding animates it out.
 */
using UnityEngine;
using Syreza;

public class ModalBackgroundController : MonoBehaviour {

	private FullScreenBlur fullScreenBlur;
    private FullScreenAnimatedBlur fullScreenBlurAnimated;
	
	/// <summary>
	/// Should keep the same value between a show and its hide, so that the component that blurred
	/// is the one animated out.
	/// </summary>
	public  bool blurAndZoom = false;

	void Awake() {
        fullScreenBlur = GetComponent<FullScreenBlur>();
		fullScreenBlurAnimated = GetComponent<FullScreenAnimatedBlur>();
	}

	void Start () {
	}

	public void OnModalWillShow () {

		if(!blurAndZoom) {
			fullScreenBlur.CaptureAndBlurBackground();
		}
		else {
			fullScreenBlurAnimated.CaptureAndBlurBackground();
		}
	}

	public void OnModalWillHide () {

		if(!blurAndZoom) {
			fullScreenBlur.AnimateOut();
		}
		else {
			fullScreenBlurAnimated.AnimateOut();
		}
	}

	void OnModalHidden () {
	}

	void OnModalShown () {
	}
}
