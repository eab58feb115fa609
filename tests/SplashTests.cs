using System.Linq;
using UnityEngine;
using Xunit;

public class SplashTests : GameTest
{
    [Fact]
    public void SplashShowsItsImagesThenLeavesMainWithItsRootKept()
    {
        StartServer();
        Scenes.Start();
        Player.Step();
        GameObject splash = Splash.splash;
        Assert.NotNull(splash);
        Assert.True(splash.activeInHierarchy);
        Splash view = splash.GetComponent<Splash>();

        Player.Advance(0.5f);
        Assert.Equal(1f, view.logo1.color.a, 2);
        Assert.Contains(Player.Roots, r => r.name == "Managers");
        Assert.True(view.logo1.gameObject.activeSelf);

        Player.Advance(4.5f);

        Assert.True(splash == null, "the splash object is destroyed");
        Assert.Contains(Player.Roots, r => r.name == "Splash Canvas");
        Assert.Contains(Player.Roots, r => r.name == "Managers");
        Assert.Empty(Errors);
    }
}
