/*
 * Builds bare views under a hidden canvas with a NavigationManager and records each view's show
 * and hide events in order. It then checks push, pop, modal views and header titles. The canvas
 * stays inactive until StartWith, so the manager's root is set before it starts, and events from
 * the root's first showing are cleared.
 */
using System.Collections.Generic;
using Fenlera;
using Syreza;
using UnityEngine;
using Xunit;

public class NavigationTests : GameTest
{
    private readonly List<string> events = new List<string>();
    private GameObject canvas;

    /// <summary>
    /// Views start inactive. Modal views get InfoTextActivator and others LeftToRightActivator.
    /// Each event is logged as "name event".
    /// </summary>
    private WBViewController View(string name, bool modal = false)
    {
        var go = new GameObject(name);
        go.transform.SetParent(canvas.transform, false);
        go.SetActive(false);
        if (modal) go.AddComponent<InfoTextActivator>(); else go.AddComponent<LeftToRightActivator>();
        var view = go.AddComponent<WBViewController>();
        view.isModal = modal;
        view.OnWillShow += () => events.Add(name + " will show");
        view.OnShown += () => events.Add(name + " shown");
        view.OnWillHide += () => events.Add(name + " will hide");
        view.OnHidden += () => events.Add(name + " hidden");
        return view;
    }

    private NavigationManager StartWith(WBViewController root)
    {
        var nav = canvas.AddComponent<NavigationManager>();
        nav.rootViewController = root;
        canvas.SetActive(true);
        Player.Advance(1f);
        events.Clear();
        return nav;
    }

    private List<string> Of(string name)
    {
        // The trailing space keeps "menu" from matching a name that merely starts with it.
        return events.FindAll(e => e.StartsWith(name + " "));
    }

    [Fact]
    public void PushShowsTheViewOverTheRootAndPopReturnsToIt()
    {
        canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        WBViewController menu = View("menu"), list = View("list");
        NavigationManager nav = StartWith(menu);
        Assert.True(menu.gameObject.activeSelf);

        nav.Push(list);
        Player.Advance(1f);
        Assert.True(list.gameObject.activeSelf);
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(nav.IsActiveView(list));
        // A push shows the new view and hides the root, each with its will-event before its
        // done-event.
        Assert.Equal(new[] { "list will show", "list shown" }, Of("list"));
        Assert.Equal(new[] { "menu will hide", "menu hidden" }, Of("menu"));

        events.Clear();
        nav.Pop();
        Player.Advance(1f);
        Assert.True(menu.gameObject.activeSelf);
        Assert.False(list.gameObject.activeSelf);
        Assert.False(nav.HasViewControllerInStack(list));
        Assert.Equal(new[] { "menu will show", "menu shown" }, Of("menu"));
        Assert.Equal(new[] { "list will hide", "list hidden" }, Of("list"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void AModalLeavesTheViewBelowShownAndTheBackKeyClosesIt()
    {
        canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        WBViewController menu = View("menu"), store = View("store", true);
        NavigationManager nav = StartWith(menu);
        var modalEvents = new List<string>();
        nav.OnModalWillShow += v => modalEvents.Add("will show " + v.name);
        nav.OnModalHidden += v => modalEvents.Add("hidden " + v.name);

        nav.Push(store);
        Player.Advance(0.5f);
        Assert.True(store.gameObject.activeSelf);
        // A modal leaves the view below active and raises no events on it. Back closes only the
        // modal, and the manager's modal events fire once each.
        Assert.True(menu.gameObject.activeSelf);
        Assert.Empty(Of("menu"));

        store.OnBackButtonPressed();
        Player.Advance(0.5f);
        Assert.False(store.gameObject.activeSelf);
        Assert.True(nav.IsActiveView(menu));
        Assert.Empty(Of("menu"));
        Assert.Equal(new[] { "store will show", "store shown", "store will hide", "store hidden" }, Of("store"));
        Assert.Equal(new[] { "will show store", "hidden store" }, modalEvents);
        Assert.Empty(Errors);
    }

    [Fact]
    public void EachHeaderTitleFollowsTheViewItSitsOn()
    {
        canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        WBViewController menu = View("menu"), game = View("game"), daily = View("daily");
        GameObject gameTitle = HeaderTitle(game), dailyTitle = HeaderTitle(daily);
        NavigationManager nav = StartWith(menu);

        nav.Push(game);
        Player.Advance(1f);
        // After the push, the title on the pushed view shows while the other view's title stays
        // off.
        Assert.True(gameTitle.activeSelf);
        Assert.False(dailyTitle.activeSelf);
        Assert.Empty(Errors);
    }

    /// <summary>A header title switcher on the view, which starts active as the scene's views do; returns its title.</summary>
    private GameObject HeaderTitle(WBViewController view)
    {
        // Unlike View, this activates the view first. The title starts inactive and the logo
        // active.
        view.gameObject.SetActive(true);
        var activator = view.gameObject.AddComponent<HeaderTitleActivator>();
        activator.logo = new GameObject(view.name + " logo");
        activator.levelTitle = new GameObject(view.name + " title");
        activator.levelTitle.SetActive(false);
        return activator.levelTitle;
    }
}
