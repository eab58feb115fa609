/*
 * Shows a temporary toast message: the static Show finds the object tagged "ModalCamera", takes
 * its MessageToast component and has it display the text. ShowMessage instantiates the prefab at
 * the top edge and applies the colors and icon for the message type. A coroutine then slides the
 * toast down by its own height, holds it, slides it back up and destroys it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Syreza
{
	public class MessageToast : MonoBehaviour
	{
		static readonly string Tag = "ModalCamera";

		[SerializeField]
		GameObject toastPrefab;

		[SerializeField]
		Color normalBackgroundColor;
		[SerializeField]
		Color normalTextColor;
		[SerializeField]
		Sprite normalIcon;

		[SerializeField]
		Color infoBackgroundColor;
		[SerializeField]
		Color infoTextColor;
		[SerializeField]
		Sprite infoIcon;

		[SerializeField]
		Color errorBackgroundColor;
		[SerializeField]
		Color errorTextColor;
		[SerializeField]
		Sprite errorIcon;

		[SerializeField]
		float animateInDuration = 0.25f;
		[SerializeField]
		float animateOutDuration = 0.35f;

		[SerializeField]
		float holdDuration = 1.5f;

		public static void Show(string message, MessageType type)
		{
			// Requires an active object with the "ModalCamera" tag that carries a MessageToast;
			// without one this call throws.
			GameObject uiCameraObj = GameObject.FindGameObjectWithTag(Tag);
			MessageToast toast = uiCameraObj.GetComponent<MessageToast>();
			toast.ShowMessage(message, type);
		}

		void ShowMessage(string message)
		{
			ShowMessage(message, MessageType.Normal);
		}
		void ShowMessage(string message, MessageType type)
		{
			float scalingFactor = 1f;
			// This is the world y of the top screen edge. On retina screens the toast is placed at
			// half the screen height in pixels instead, and icons are drawn at half size, e.g. a
			// 100 by 60 sprite becomes 50 by 30.
			float offset = Camera.main.ScreenToWorldPoint(new Vector2(0, Screen.height)).y;
			if (ScreenUtils.IsRetina())
			{
				scalingFactor = 0.5f;
				offset = scalingFactor * Screen.height;
			}

			GameObject toastObject = Instantiate(toastPrefab);
			RectTransform rect = toastObject.transform as RectTransform;
			rect.position = new Vector3(0, offset);

			MessageToastController toast = toastObject.GetComponent<MessageToastController>();
			toast.message.text = message;
			// Any other MessageType leaves the prefab's own colors and sprite in place.
			switch (type)
			{
			case MessageType.Normal:
				toast.message.color = normalTextColor;
				toast.background.color = normalBackgroundColor;
				toast.icon.sprite = normalIcon;
				break;
			case MessageType.Info:
				toast.message.color = infoTextColor;
				toast.background.color = infoBackgroundColor;
				toast.icon.sprite = infoIcon;
				break;
			case MessageType.Error:
				toast.message.color = errorTextColor;
				toast.background.color = errorBackgroundColor;
				toast.icon.sprite = errorIcon;
				break;
			}

			if (toast.icon.sprite != null)
			{
				toast.icon.rectTransform.sizeDelta = new Vector2(toast.icon.sprite.rect.width * scalingFactor, toast.icon.sprite.rect.height * scalingFactor);
			}
			else
			{
				// The icon is hidden when the chosen sprite is missing.
				toast.icon.enabled = false;
			}

			StartCoroutine(ShowAnimation(toastObject));
		}

		IEnumerator ShowAnimation(GameObject toastObject)
		{
			RectTransform toast = toastObject.GetComponent<RectTransform>();

			// Example: starting at y 1024 with a height of 120, the toast eases down to 904 over
			// animateInDuration.
			AnimationCurve inCurve = AnimationCurve.EaseInOut(0, toast.position.y, animateInDuration, toast.position.y - toast.sizeDelta.y);
			float time = 0f;
			while (time < animateInDuration)
			{
				time += Time.deltaTime;
				float pos = inCurve.Evaluate(time);
				toast.position = new Vector3(0, pos, 0);
				yield return null;
			}

			// Both phases use scaled time, so with Time.timeScale at zero the toast neither moves
			// nor leaves.
			yield return new WaitForSeconds(holdDuration);

			AnimationCurve outCurve = AnimationCurve.EaseInOut(0, toast.position.y, animateOutDuration, toast.position.y + toast.sizeDelta.y);
			time = 0f;
			while (time < animateOutDuration)
			{
				time += Time.deltaTime;
				float pos = outCurve.Evaluate(time);
				toast.position = new Vector3(0, pos, 0);
				yield return null;
			}

			Destroy(toastObject);
		}
	}
}
