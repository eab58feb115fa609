/*
 * Pops the top view, then shows the rate-us alert 0.4 later.
 */
using Fenlera;
using UnityEngine;

public class RateAppController : MonoBehaviour
{
	public void RateApp()
	{
		NavigationManager.Instance.Pop();
		Notifier.Instance.ShowRateUsAlert(null, 0.4f);
	}
}
