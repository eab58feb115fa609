/*
 * Exercises the hint store from a level: the grid and list stores, purchases through
 * StandardPurchasingModule.PayForTests, the free and discounted starter packs, the download reward
 * and purchase failure messages. StartOnALevelWithHints sets the hint count both in the server
 * Account wallet and in UserProperties, so the local and server totals start equal and later
 * assertions compare both. Results are read from scene texts, toasts, the waiting bar's position
 * and Server.Received routes. Without a PayForTests call, a purchase ends as unavailable.
 */
using System;
using System.Linq;
using Fenlera;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The hint store, purchases over the billing stand-in, the starter offers and hints for downloads.</summary>
public class StoreTests : GameTest
{
    private static int Hints => UserProperties.Instance.playerProgress.hints;
    /// <summary>
    /// Single throws unless the server holds exactly one user.
    /// </summary>
    private GameServer.Account Account => Server.Users.Values.Single();

    private static void Do(string line, float wait = 1f)
    {
        Program.Run(line);
        Player.Advance(wait);
    }

    private static bool Showing(Component view) => Singleton<NavigationManager>.Instance.IsActiveView(view.GetComponent<ViewController>());

    private static string[] Texts(Component view, string name) => view.GetComponentsInChildren<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();

    /// <summary>
    /// Toasts are found anywhere in the scene by a "Message" text under a "Toast(Clone)" parent.
    /// </summary>
    private static string[] Toasts => UnityEngine.Object.FindObjectsOfType(typeof(Text)).Cast<Text>().Where(t => t.name == "Message" && t.transform.parent.name == "Toast(Clone)").Select(t => t.text).ToArray();

    /// <summary>
    /// The bar counts as shown while its local y is above 0.
    /// </summary>
    private static bool WaitingBarShown => GameObject.Find("Waiting Bar").transform.localPosition.y > 0f;

    /// <summary>Starts on a level of the first pack with the player's hints (here and on the server) set to the given count.</summary>
    private void StartOnALevelWithHints(int hints)
    {
        StartGame();
        Do("tap \"Play Button\"");
        Do("tap \"Pack Cell(Clone)#1\"");
        Do("tap LevelCell0", 2f);
        // Set after the level opens, so whatever start loaded is overwritten on both sides.
        Account.Wallet[7] = hints;
        UserProperties.Instance.playerProgress.hints = hints;
    }

    [Fact]
    public void WithNoHintsTheHintButtonOpensTheGridStoreWithTheAppStorePricesAndAnUnpaidPurchaseFails()
    {
        StartOnALevelWithHints(0);
        Do("tap \"Hint Button\"");
        Assert.True(Showing(MainScene.StoreGridView));
        Assert.Equal(new[] { "25", "75", "200" }, Texts(MainScene.StoreGridView, "Hints"));
        Assert.Equal(new[] { "$1.99", "$4.99", "$9.99" }, Texts(MainScene.StoreGridView, "Price"));

        // A typed command cannot make the billing stand-in pay: only a test's own call can.
        Assert.Throws<ArgumentException>(() => Program.Run("call UnityEngine.Purchasing.StandardPurchasingModule.PayForTests true"));
        Server.Received.Clear();
        // Without PayForTests, the tap ends in a toast with no waiting bar and no purchase
        // request, and the game view stays active.
        Do("tap \"Store Item(Clone)#2\"");
        Assert.Equal(new[] { "Purchasing unavailable" }, Toasts);
        Assert.False(WaitingBarShown);
        Assert.True(Showing(MainScene.Game));
        Assert.Equal(0, Hints);
        Assert.DoesNotContain("commerce/purchase", Server.Received);

        // The hint button follows the hints again once the purchase has failed.
        Account.Wallet[7] = UserProperties.Instance.playerProgress.hints = 10;
        Do("tap \"Hint Button\"");
        // One tap uses a hint, so the label reads 9.
        Assert.Equal("Hint (9)", Texts(MainScene.Game, "Hint Text").Single());
    }

    [Fact]
    public void APaidReceiptGoesToTheServerWhichCreditsWhatTheStoreSignedAndRefusesAForgedOne()
    {
        StartOnALevelWithHints(0);
        // This pays but leaves the receipt unsigned, which the server refuses.
        StandardPurchasingModule.PayForTests(true, signReceipts: false);
        Do("tap \"Hint Button\"");
        Do("tap \"Store Item(Clone)#1\"", 2f);
        Assert.Contains("commerce/purchase", Server.Received);
        // Two toasts are compared longest first, so their order on screen does not matter.
        Assert.Equal(new[] { "Verification failed. Please contact our support.", "Validation failed" }, Toasts.OrderBy(t => t.Length).Reverse());
        Assert.Equal(0, Hints);
        Assert.Equal(0, Account.Wallet[7]);
        Assert.False(WB2IAPManager.IsPayer);

        Player.Advance(4f);
        StandardPurchasingModule.PayForTests(true);
        Do("tap \"Hint Button\"");
        Do("tap \"Store Item(Clone)#1\"", 2f);
        Assert.Equal(25, Hints);
        Assert.Equal(25, Account.Wallet[7]);
        // Both the server account and the client flag now mark the player as a payer.
        Assert.True(Account.Payer && WB2IAPManager.IsPayer);
        Assert.True(Showing(MainScene.GiftOverlay));
        Do("tap \"Gift Box\"", 5f);
        Assert.True(Showing(MainScene.Game));
        // After the gift box closes, the game view's label shows the 25 bought hints.
        Assert.Equal("Hint (25)", Texts(MainScene.Game, "Hint Text").Single());
    }

    [Fact]
    public void WithTheNewStoreOffTheHintButtonOpensTheListStoreWithTheSamePacks()
    {
        // StartWith with an action runs StartOnALevelWithHints instead of a plain start, with the
        // config switched to the list store.
        StartWith(() => StartOnALevelWithHints(0), "\"NewStoreEnabled\": true", "\"NewStoreEnabled\": false");
        Do("tap \"Hint Button\"");
        Assert.True(Showing(MainScene.StoreListView));
        Assert.Equal(new[] { "25 HINTS", "75 HINTS", "200 HINTS" }, Texts(MainScene.StoreListView, "Hints"));
        Assert.Equal(new[] { "$1.99", "$4.99", "$9.99" }, Texts(MainScene.StoreListView, "Price"));
        // Without PayForTests, this purchase also ends as unavailable.
        Do("tap \"Store Product Row(Clone)#3\"", 2f);
        Assert.Contains("Purchasing unavailable", Toasts);
        Assert.Equal(0, Hints);
    }

    [Fact]
    public void UsingTheLastHintOffersTheFreePackOnceAndClaimingItGivesItsHintsThroughTheGiftBox()
    {
        StartOnALevelWithHints(1);
        // Using the last hint raises the free pack alert.
        Do("tap \"Hint Button\"", 2f);
        Assert.Equal(0, Hints);
        Assert.Equal("Free hints", GameObject.Find("Free Pack Alert(Clone)").GetComponentsInChildren<Text>().First(t => t.name == "Title").text);
        Do("tap \"Confirm Button\"");
        Assert.True(Showing(MainScene.StoreGridView));
        // The first price label reads CLAIM! because the free pack sits first in the grid.
        Assert.Equal("CLAIM!", Texts(MainScene.StoreGridView, "Price")[0]);

        Do("tap \"Free Pack Item(Clone)\"", 2f);
        Assert.True(Showing(MainScene.GiftOverlay));
        Do("tap \"Gift Box\"", 5f);
        Assert.True(Showing(MainScene.Game));
        // The free pack gave 5 hints, both locally and on the server.
        Assert.Equal(5, Hints);
        Assert.Equal(5, Account.Wallet[7]);

        // Only the local count goes back to 1. Using that hint must not offer the pack a second
        // time, and the grid no longer lists it.
        UserProperties.Instance.playerProgress.hints = 1;
        Do("tap \"Hint Button\"", 2f);
        Assert.Null(GameObject.Find("Free Pack Alert(Clone)"));
        Do("tap \"Hint Button\"");
        Assert.DoesNotContain("Free Pack Item(Clone)", MainScene.StoreGridView.GetComponentsInChildren<Transform>().Select(t => t.name));
    }

    [Fact]
    public void ClaimingHintsForDownloadsTurnsTheServersStarsIntoHints()
    {
        // Set only around the start and cleared in finally, so later tests start without it.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_START_STARS", "2");
        try
        {
            StartOnALevelWithHints(10);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GAME_SERVER_START_STARS", null);
        }
        MainScene.Game.OpenSharePopup(MainScene.ShareView);
        Player.Advance(1f);
        Assert.True(Showing(MainScene.ShareView));
        // Two downloads earn 10 hints, as the body text states.
        Assert.Equal("2 FRIENDS GOT THE GAME! CLAIM YOUR 10 FREE HINTS.", Texts(MainScene.ShareView, "Body").Single());
        Do("tap \"Claim Button\"", 2f);
        Assert.Equal(20, Hints);
        Assert.Equal(20, Account.Wallet[7]);
        // Currency 2 ends at 0, and so does Commerce.AvailableStars.
        Assert.Equal(0, Account.Wallet[2]);
        Assert.Equal(0, Commerce.AvailableStars);
        Assert.Equal(new[] { "You got 10 hints!" }, Toasts);
        Assert.True(Showing(MainScene.Game));
    }

    [Theory]
    [InlineData(PurchaseFailureReason.UserCancelled, null)]
    [InlineData(PurchaseFailureReason.ProductUnavailable, "Product unavailable")]
    public void EachFailureReasonHasItsMessage(PurchaseFailureReason reason, string message)
    {
        StartOnALevelWithHints(0);
        Do("tap \"Hint Button\"");
        // The waiting bar is shown by hand so the test can check that the failure result hides it.
        Singleton<IAPWaitingindicator>.Instance.SetVisible(true);
        Player.Advance(0.5f);
        Assert.True(WaitingBarShown);
        // Calls the result handler directly with a failed PurchaseResult for the given reason.
        Singleton<Syreza.MasterCommanderBase>.Instance.IAPManager.OnPurchaseResult(new PurchaseResult(false, null, reason));
        Player.Advance(0.5f);
        // UserCancelled shows no toast, while ProductUnavailable shows its message.
        Assert.Equal(message == null ? new string[0] : new[] { message }, Toasts);
        Assert.False(WaitingBarShown);
    }

    [Fact]
    public void TheDiscountedPackFollowsTheFreePackForItsHalfHourAndOnlyOnANewDevice()
    {
        StartGame();
        StoreProductsManager manager = Singleton<Syreza.MasterCommanderBase>.Instance.StoreProductsManager;
        // Lists offered intro products as "type amount foreignId". The free pack's foreignId is
        // empty, hence the trailing space in "FreePack 5 ".
        string[] Offer() => manager.GetStoreProducts().Where(p => p.introType != 0).Select(p => p.introType + " " + p.CommerceProduct.walletAmount.amount + " " + p.CommerceProduct.foreignId).ToArray();
        Assert.Empty(Offer());
        PlayerPrefs.SetInt("IntroducedType_FreePack", 1);
        Assert.Equal(new[] { "FreePack 5 " }, Offer());
        // Payers see no starter offer.
        WB2IAPManager.IsPayer = true;
        Assert.Empty(Offer());
        WB2IAPManager.IsPayer = false;

        // Once the free pack is bought, the discounted pack appears only after it is introduced.
        PlayerPrefs.SetInt("PurchasedType_FreePack", 1);
        Assert.Empty(Offer());
        PlayerPrefs.SetInt("IntroducedType_DiscountedPack", 1);
        // Shown 29 minutes ago, so it is still inside its half hour: offered, with
        // TimeLeftForDiscountedPack between 50 and 61, and sales cannot show yet.
        PlayerPrefs.SetString(StoreIntroManager.discountedPackShowedDate, DateTime.Now.AddMinutes(-29).ToBinary().ToString());
        Assert.Equal(new[] { "DiscountedPack 35 hints_25" }, Offer());
        Assert.InRange(StoreIntroManager.TimeLeftForDiscountedPack(), 50, 61);
        Assert.False(StoreIntroManager.CanShowSales());
        // Shown 31 minutes ago, so the window has passed and nothing is offered.
        PlayerPrefs.SetString(StoreIntroManager.discountedPackShowedDate, DateTime.Now.AddMinutes(-31).ToBinary().ToString());
        Assert.Empty(Offer());

        // A day later, sales may show again.
        PlayerPrefs.SetString(StoreIntroManager.discountedPackShowedDate, DateTime.Now.AddHours(-24).ToBinary().ToString());
        Assert.True(StoreIntroManager.CanShowSales());
        // With the new-device flag and the free pack purchase both cleared, no offer remains.
        PlayerPrefs.SetInt("NewDeviceStarterPackAvailable", 0);
        PlayerPrefs.SetInt("PurchasedType_FreePack", 0);
        Assert.Empty(Offer());
    }
}
