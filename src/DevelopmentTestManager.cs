/*
 * Singleton of developer toggles set on the component; each query method returns its flag and logs
 * a warning while the flag is on, so a test setting left active shows up in the log.
 */
using Fenlera;
using UnityEngine;

public class DevelopmentTestManager : Singleton<DevelopmentTestManager>
{
    /// <summary>
    /// Has no warning accessor and is read as a plain field.
    /// </summary>
    public bool release;

    public bool freeTestHintsInProduction;

    public bool disableServerConnection;

    public bool resetWeeklyChallangeProgress;

    public bool DisableServerConnection()
    {
        return WarnIfActive(disableServerConnection, "disabled server connection");
    }

    public bool FreeTestHintsInProduction()
    {
        return WarnIfActive(freeTestHintsInProduction, "free hints in production");
    }

    public bool ResetWeeklyChallengeProgress()
    {
        return WarnIfActive(resetWeeklyChallangeProgress, "reset weekly challenge progression");
    }

    /// <summary>
    /// Warns on every call while the flag is active, not just once.
    /// </summary>
    private bool WarnIfActive(bool active, string message)
    {
        if (active)
        {
            Debug.LogWarning("DevelopmentTestManager: '" + message + "' is enabled");
        }

        return active;
    }
}
