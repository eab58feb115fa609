using Newtonsoft.Json;
using TorroVel;

/// <summary>
/// One product as the store shows it: the server's product, its display settings (read from the
/// product's config JSON) and, for the starter offers, which intro it belongs to.
/// </summary>
public class StoreProduct
{
    public CommerceProduct CommerceProduct { get; private set; }
    public ProductConfig Config { get; set; }
    public StoreIntroManager.IntroType introType { get; set; }

    /// <summary>The earlier name of CommerceProduct.</summary>
    public CommerceProduct Product
    {
        get { return CommerceProduct; }
    }

    public StoreProduct(CommerceProduct commerceProduct)
    {
        CommerceProduct = commerceProduct;
        if (!string.IsNullOrEmpty(commerceProduct.config))
        {
            Config = JsonConvert.DeserializeObject<ProductConfig>(commerceProduct.config);
        }
    }
}
