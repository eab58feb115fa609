using System;

/// <summary>
/// A product's display settings in the store, as the server writes them in the product's config
/// JSON: header lines, price label, card colour (hex), badge, and whether the product is on offer.
/// </summary>
[Serializable]
public class ProductConfig
{
    public string Label;
    public string Label2;
    public string PriceLabel;
    public string BackgroundColor;
    public BadgeConfig BadgeConfig;
    public bool Offer;

    public bool HasOffer()
    {
        return Offer;
    }
}
