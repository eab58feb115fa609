using System.Linq;
using Fenlera;
using TorroVel;

/// <summary>
/// Share the love: every install made from the player's share link earns a star on the server, and
/// each star buys the share product (hints). This tells how many hints the stars are worth.
/// </summary>
public class ShareTheLoveManager : Singleton<ShareTheLoveManager>
{
    /// <summary>The product paid for in stars; null until the catalogue has one.</summary>
    public CommerceProduct GetShareProduct()
    {
        return Commerce.Products.FirstOrDefault(product => product.walletAmount != null
            && product.prices != null && product.prices.Any(price => price.currency == Commerce.StarCurrencyID));
    }

    /// <summary>The hints that the stars collected so far buy.</summary>
    public int HintsToCollect()
    {
        CommerceProduct product = GetShareProduct();
        return product == null ? 0 : (int)(Commerce.AvailableStars * product.walletAmount.amount);
    }

    /// <summary>Asks the server for the balances, so stars earned from downloads since show up.</summary>
    public static void CheckRemoteNotifications()
    {
        if (UserMethods.LoggedIn)
        {
            Commerce.UpdateAvailableHints();
        }
    }
}
