// The scenes the engine player would load from its build: each builder creates the objects that
// the scene holds and wires the references its inspector would hold, then activates the root so
// that Awake and OnEnable run on a wired scene, as a scene load does.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Player.RegisterScene("Splash", BuildSplash);
        Player.RegisterScene("Main", BuildMain);
    }

    /// <summary>Registers the scenes and loads the first one, as the player does at start.</summary>
    public static void Start()
    {
        Register();
        Player.LoadFirstScene("Splash");
    }

    private static void BuildSplash()
    {
        GameObject canvas = SceneKit.Root("Splash Canvas");
        canvas.AddComponent<Canvas>();
        GameObject splashObject = SceneKit.Child(canvas, "Splash");
        Splash splash = splashObject.AddComponent<Splash>();
        splash.bg = SceneKit.Child(splashObject, "Background").AddComponent<Image>();
        splash.logo1 = SceneKit.Child(splashObject, "Logo").AddComponent<Image>();
        splash.logo1.color = new Color(1f, 1f, 1f, 0f);
        splash.peachBG = SceneKit.Child(splashObject, "Peach Background").AddComponent<Image>();
        splash.peachBG.transform.localScale = Vector3.zero;
        splash.logo2 = SceneKit.Child(splashObject, "Game Logo").AddComponent<Image>();
        splash.logo2.transform.localScale = Vector3.zero;
        splash.logo2.transform.eulerAngles = new Vector3(0f, 0f, 90f);
        SceneKit.Child(splashObject, "Loader").AddComponent<Loader>();
        canvas.SetActive(true);
    }

    private static void BuildMain()
    {
        MainScene.Build();
    }
}
