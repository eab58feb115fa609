using UnityEngine;

/// <summary>
/// Registers the device for push notifications. The push service is the device's; here the
/// request is written to the log.
/// </summary>
public class RemoteNotifications : MonoBehaviour
{
    void RegisterTokens()
    {
        Debug.Log("Push notifications: register this device's token");
    }
}
