/*
 * Holds the background, text and icon references that MessageToast fills for each toast.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	public class MessageToastController : MonoBehaviour
	{
		public Image background;
		public Text message;
		public Image icon;
	}
}
