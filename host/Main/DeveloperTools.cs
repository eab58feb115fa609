// Scene "Main", the developer tools: the console overlay (ConsoleWB2, which adds its log window),
// the development-only SOLVE button (DeveloperGameConsole, which removes itself unless the
// Environment asset says Development), the staging marker and the attribution SDK's object it reads.
using com.adjust.sdk;
using UnityEngine;
using UnityEngine.UI;

public static partial class MainScene
{
    static partial void BuildDeveloperTools()
    {
        SceneKit.Child(Managers, "Adjust").AddComponent<Adjust>().environment = AdjustEnvironment.Production;
        GameObject tools = SceneKit.Child(Managers, "Developer Console");
        tools.AddComponent<ConsoleWB2>();
        DeveloperGameConsole solve = tools.AddComponent<DeveloperGameConsole>();
        SceneKit.Set(solve, "gameController", Game);

        StagingIndicatorController staging = SceneKit.Child(Canvas, "Staging Indicator").AddComponent<StagingIndicatorController>();
        Image marker = SceneKit.Child(staging.gameObject, "Staging Marker").AddComponent<Image>();
        marker.enabled = false;
        SceneKit.Set(staging, "indicatorImage", marker);
    }
}
