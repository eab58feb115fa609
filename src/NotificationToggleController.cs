/*
 * Binds a Toggle to the local notification setting: the Toggle is cached in Awake, the controller
 * is fetched in Start, and the toggle state is reread on each enable once the controller exists.
 */
using Syreza;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class NotificationToggleController : MonoBehaviour
{
	private LocalNotificationController notificationController;

	private Toggle notificationToggle;

	public Text on;

	public Text off;

	public bool NotificationsOn
	{
		get
		{
			return notificationController.HasEnabledNotifications;
		}
		set
		{
			if (on != null && off != null)
			{
				on.gameObject.SetActive(value);
				off.gameObject.SetActive(!value);
			}
			if (value)
			{
				notificationController.RegisterForNotifications();
			}
			else
			{
				notificationController.DisableNotifications();
			}
		}
	}

	private void Awake()
	{
		notificationToggle = base.GetComponent<Toggle>();
	}

	private void Start()
	{
		notificationController = MasterCommanderBase.Instance.LocalNotificationController;
		notificationToggle.isOn = NotificationsOn;
	}

	private void OnEnable()
	{
		// The first OnEnable runs before Start, while the controller is still null.
		if (notificationController != null)
		{
			notificationToggle.isOn = NotificationsOn;
		}
	}
}
