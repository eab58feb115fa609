/*
 * Extends Console with four debug buttons: opening the log window, sharing a stored Firebase
 * token, solving the current level, and scheduling a test local notification. The game and
 * notification controllers are found in the scene on first use and then cached.
 */
using System;
using Fenlera;
using UnityEngine;

public class ConsoleWB2 : Console {
    private const string FirebaseTokenKey = "FirebaseIOSToken";

    private WB2GameController _gameController;
    private LocalNotificationController _localNotificationController;

    protected override void InitialiseButtonList() {
        base.InitialiseButtonList();

        var firebaseToken = new ConsoleAction("FIREBASE TOKEN", FirebaseActionDelegate, FirebaseEnable);
        // Added to this same object so that the window's GetComponent<Console> finds this console.
        var logWindow = gameObject.AddComponent<ConsoleLogWindow>();
        var log = new ConsoleAction("LOG", () => {
            logWindow.Show();
            // Sets the base class's hideMainConsole flag, and the log window's CLOSE button calls
            // ShowMainConsole on this console.
            hideMainConsole = true;
        }, null);
        var solveLevel = new ConsoleAction("SOLVE LEVEL", GameShowSolutionActionDelegate, GameShowSolutionEnable);
        var scheduleLocalNotification = new ConsoleAction("LOCAL NOTIFICATION", ScheduleLocalNotification);
        buttonList.Add(log);
        buttonList.Add(firebaseToken);
        buttonList.Add(solveLevel);
        buttonList.Add(scheduleLocalNotification);
    }

    void ScheduleLocalNotification() {
        var localNotificationController = GetLocalNotificationController();
        // Local time, 30 seconds from the moment the button is pressed.
        DateTime firingDateTime = DateTime.Now.AddSeconds(30);
        localNotificationController.ScheduleLocalNotification(firingDateTime, "WordBrain 2", "I came from the console!");
    }

    private void FirebaseActionDelegate() {
        var token = PlayerPrefs.GetString(FirebaseTokenKey, string.Empty);
        // An empty token shares nothing, and FirebaseEnable reports false in that same case.
        if (string.IsNullOrEmpty(token)) {
            return;
        }

        Syreza.NativeSharing.Share(token, null, null, string.Empty);
    }

    private bool FirebaseEnable() {
        var token = PlayerPrefs.GetString(FirebaseTokenKey, string.Empty);
        return (string.IsNullOrEmpty(token)) == false;
    }

    private void GameShowSolutionActionDelegate() {
        // A non-null result is the cached field, so the field is safe to use directly here.
        if (GetGameController() != null) {
            _gameController.ShowSolution();
        }
    }

    private bool GameShowSolutionEnable() {
        var gameController = GetGameController();

        // Enabled only while a game controller is active and has a current level.
        if (gameController != null) {
            return _gameController.GetCurrentLevel() != null;
        }

        return false;
    }

    /// <summary>
    /// Returns the controller only if it is enabled, looking it up while none is known.
    /// </summary>
    WB2GameController GetGameController() {
        if (_gameController == null) {
            _gameController = FindObjectOfType<WB2GameController>();
        }
        // A controller that is found but disabled stays cached and still yields null, and the
        // lookup repeats only while none has been found.
        if (_gameController != null && _gameController.enabled) {
            return _gameController;
        }

        return null;
    }

    LocalNotificationController GetLocalNotificationController() {
        // Cached after the first successful lookup, and searched again on each call while none
        // exists.
        if (_localNotificationController == null) {
            _localNotificationController = FindObjectOfType<LocalNotificationController>();
        }

        return _localNotificationController;
    }
}
