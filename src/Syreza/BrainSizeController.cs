/*
 * Shows the player's brain size in the attached Text on enable and again one second after each
 * user state response.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	public class BrainSizeController : ReadStateRequestListener {

		private Text brainText;

		void Awake()
		{
			brainText = GetComponent<Text> ();
		}

		void OnEnable()
		{
			SetBrainSize ();
		}

		void SetBrainSize()
		{
			brainText.text = Fenlera.UserPropertiesBase<UserProperties>.Instance.playerProgress.brainSize.ToString();
		}

		protected override void OnResponse (UserStateResponse response)
		{
			// Invoke looks the method up by name, so a rename of SetBrainSize must change this
			// string too.
			Invoke ("SetBrainSize", 1.0f);
		}
	}
}
