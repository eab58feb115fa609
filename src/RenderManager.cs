/*
 * Forwards this camera's pre-render and post-render callbacks to the assigned fullscreen blur.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using Syreza;
using DG.Tweening;

public class RenderManager : MonoBehaviour {

	public FullScreenAnimatedBlur fullscreenBlur;
	void OnPreRender()
	{
		fullscreenBlur.OnPreRender();
	}
	void OnPostRender()
	{
		fullscreenBlur.OnPostRender();
	}
}
