/*
 * Tests the alert manager's queue: an alert shown while another is up is created inactive and only
 * becomes active once the current one is dismissed or confirmed, and ShowFirst places an alert
 * ahead of those already waiting but behind the one on screen. Each test also checks that no
 * errors were logged.
 */
using Fenlera;
using UnityEngine;
using Xunit;

public class AlertQueueTests : GameTest
{
    /// <summary>
    /// The template object is made inactive before the view is added, so the template itself gets
    /// no OnEnable or Start.
    /// </summary>
    private static AlertViewNew Prefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<ChoiceAlertViewNew>();
    }

    [Fact]
    public void AnAlertShownWhileAnotherIsUpWaitsForIt()
    {
        AlertViewManagerNew alerts = AlertViewManagerNew.Instance;
        bool cancelled = false, confirmed = false, hidden = false;
        AlertViewNew first = alerts.Show(Prefab("First"), new ChoiceAlertData { OnCancel = () => cancelled = true }, 0f);
        var data = new ChoiceAlertData { OnConfirm = () => confirmed = true, OnHidden = () => hidden = true };
        AlertViewNew second = alerts.Show(Prefab("Second"), data, 0f);
        Assert.True(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);

        alerts.DismissCurrentAlert();
        // Running one frame lets the end-of-frame destroy take effect before the dismissed alert
        // is compared to null.
        Player.Step();
        Assert.True(cancelled);
        Assert.True(first == null, "the dismissed alert is destroyed");
        Assert.True(second.gameObject.activeSelf);

        ((ChoiceAlertViewNew)second).Confirm();
        Assert.True(confirmed && hidden);
        Assert.False(alerts.IsShowingAlert);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ShowFirstGoesAheadOfTheWaitingAlerts()
    {
        AlertViewManagerNew alerts = AlertViewManagerNew.Instance;
        AlertViewNew up = alerts.Show(Prefab("Up"), null, 0f);
        AlertViewNew waiting = alerts.Show(Prefab("Waiting"), null, 0f);
        AlertViewNew urgent = alerts.ShowFirst(Prefab("Urgent"), new ChoiceAlertData());
        Assert.True(up.gameObject.activeSelf);
        Assert.False(urgent.gameObject.activeSelf);

        up.Dismiss();
        Assert.True(urgent.gameObject.activeSelf);
        Assert.False(waiting.gameObject.activeSelf);

        urgent.Dismiss();
        Assert.True(waiting.gameObject.activeSelf);
        Assert.Empty(Errors);
    }
}
