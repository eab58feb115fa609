/*
 * Renders one store product tile and forwards purchase taps. Init must run before the tile is
 * used: it sets iABManager, then fills price, headers, badges, offer particles, background colour
 * and hint artwork from the product's config. Without a config it shows the wallet amount and a
 * localized hints label instead. Start hooks the navigation modal events to stop and restart the
 * offer particles. MakePurchase raises OnRequestPurchase, and SetPurchasingMode swaps the price
 * label for the buying indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using Syreza;
using Fenlera;
using System;
using TorroVel;
using DG.Tweening;

public class Store2ProductController : MonoBehaviour
{
    [SerializeField]
    private Text headerText;

    [SerializeField]
    private Outline headerTextOutLine;

    [SerializeField]
    private Text headerText2;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private GameObject buyingText;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Image hintsImage;

    [SerializeField]
    private Image flare;

    [SerializeField]
    private GameObject salesBadgePrefab;

    [SerializeField]
    private GameObject normalBadgePrefab;

    /// <summary>
    /// Holds the prefab until AddParticles replaces it with the spawned instance; from then on the
    /// modal handlers stop and play that instance.
    /// </summary>
    [SerializeField]
    public GameObject particlesGO;

    [SerializeField]
    public Sprite hintSpriteS;

    [SerializeField]
    public Sprite hintSpriteM;

    [SerializeField]
    public Sprite hintSpriteL;

    [SerializeField]
    public Sprite hintSpriteXL;

    public StoreProduct product;
    private WB2IAPManager iABManager;
    private Localization localisation;

    [SerializeField]
    private Color backgroundColorDefault;

    public event System.Action<CommerceProduct, Store2ProductController> OnRequestPurchase;

    void Start()
    {
        Singleton<NavigationManager>.Instance.OnModalWillShow += OnModalWillShow;
        Singleton<NavigationManager>.Instance.OnModalWillHide += OnModalWillHide;
    }

    public void Init(StoreProduct product)
    {
        this.product = product;
        iABManager = Singleton<MasterCommanderBase>.Instance.IAPManager;
        localisation = Singleton<MasterCommanderBase>.Instance.Localization;
        // The configured price label, else the store's price for the product, so iABManager must
        // be set before this line.
        priceText.text = product.Config != null && product.Config.PriceLabel != null ? product.Config.PriceLabel : iABManager.GetPriceString(product.Product);

        if ( product.Config != null )
        {
            if ( product.Config.Label != null )
                headerText.text = ServerLabel.GetProperString(product.Config.Label).ToUpper();

            if ( product.Config.Label2 != null )
                headerText2.text = ServerLabel.GetProperString(product.Config.Label2).ToUpper();

            if ( product.Config.BadgeConfig != null )
            {
                // An offer gets the sales badge plus a looping outline pulse; any other badge
                // config gets the normal badge.
                if ( product.Config.HasOffer() )
                {
                    this.AddSalesBadge(product.Config.BadgeConfig);
                    this.AnimateHeaderOutLine(true);
                } else
                {
                    this.AddNormalBadge(product.Config.BadgeConfig);
                }
            }

            if ( product.Config.HasOffer() )
            {
                // Invoke finds the method by name, so renaming AddParticles means updating this
                // string.
                Invoke("AddParticles", 0.5f);            // Hackity hack, so the canvas has been set up and that we know thge proper size.   
            }

        } else
        {
            // "" + amount turns the wallet amount into text, so 25 hints shows as "25".
            headerText.text = "" + product.Product.walletAmount.amount;
            headerText2.text = Singleton<MasterCommanderBase>.Instance.Localization.GetString("main_stats_hints").ToUpper();
        }
        
        this.SetBackgroundColor(product.Config);
        // The cast drops any fraction of the wallet amount before the size tier is chosen.
        this.SetNumHints((int)product.Product.walletAmount.amount);
    }
  
    private void OnModalWillShow(ViewController vc)
    {
        // disable particles in Hint screen 
        if (particlesGO != null)
        {
            ParticleSystem ps = particlesGO.GetComponent<ParticleSystem>();
            ps.Stop();
        }
    }

    private void OnModalWillHide(ViewController vc)
    {
        // enable particle system when hint screen disabled 
        if (particlesGO != null)
        {
            ParticleSystem ps = particlesGO.GetComponent<ParticleSystem>();
            if ( ps.isStopped)
                ps.Play();
        }
    }

    /// <summary>
    /// Chooses sprite and scale by tier: over 180 is XL, 101 to 180 is L, both at 1.0; 31 to 100 is
    /// M at 0.9; 30 or fewer is S at 0.72. For example, 50 hints gives M at 0.9. The flare gets the
    /// same scale as the hints image.
    /// </summary>
    private void SetNumHints(int numHints)
    {
        Sprite hintSprite;
        if ( numHints > 180 )
        {
            hintsImage.transform.localScale = this.flare.transform.localScale = new Vector2( 1.0f, 1.0f);
            hintSprite = hintSpriteXL;
        } else if (numHints > 100) {
            hintsImage.transform.localScale = this.flare.transform.localScale = new Vector2(1.0f, 1.0f);
            hintSprite = hintSpriteL;
        }
        else if (numHints > 30) {
            hintsImage.transform.localScale = this.flare.transform.localScale = new Vector2(0.9f, 0.9f);
            hintSprite = hintSpriteM;
        }
        else {
            hintsImage.transform.localScale = this.flare.transform.localScale =new Vector2(0.72f, 0.72f);
            hintSprite = hintSpriteS;
        }

        this.hintsImage.sprite = hintSprite; 
    }

    /// <summary>
    /// Fades between 1.0 and 0.3 over 1.4 s each way, calling itself from OnComplete with the
    /// direction flipped. The pulse therefore repeats with no end condition here.
    /// </summary>
    private void AnimateHeaderOutLine( bool fadeUp = true)
    {
        float toFade = fadeUp ? 1.0f : 0.3f;
        this.headerTextOutLine.DOFade(toFade, 1.4f).OnComplete(
                delegate()
                {
                    this.AnimateHeaderOutLine( !fadeUp );
                }
            );
    }

    private void AddParticles()
    {
        this.particlesGO = GameObject.Instantiate( this.particlesGO);
        particlesGO.transform.SetParent(this.transform, false);
        RectTransform rectTransform = (RectTransform)this.transform;
        // Scale compares the parent's real width with 750; a parent 375 wide gives 0.5.
        float scale = ((RectTransform)this.transform.parent).GetRealSizeForRectTransform().x / 750;
        // Hack, This makes the particle system watch the area of the parent transform for particle containment 
        ParticleSystem ps = particlesGO.GetComponent<ParticleSystem>();
        // ShapeModule is a struct that writes through to its particle system, so setting box on
        // this copy takes effect. The box is the tile's real size times scale, plus 1%.
        ParticleSystem.ShapeModule shape = ps.shape;
        shape.box = new Vector3(rectTransform.GetRealSizeForRectTransform().x * scale * 1.01f, rectTransform.GetRealSizeForRectTransform().y * scale * 1.01f, 1.0f);
    }

    private void AddSalesBadge(BadgeConfig badgeConfig)
    {
        // SetParent with worldPositionStays false keeps the instantiate position as the local
        // position, so the badge sits at a fixed offset inside the tile.
        GameObject salesBadge = GameObject.Instantiate(this.salesBadgePrefab, new Vector3(62, 248, 0), Quaternion.identity);
        salesBadge.transform.SetParent(this.transform, false);
        BadgeController bc = salesBadge.GetComponent<BadgeController>();
        bc.Init(badgeConfig);
    }

    private void AddNormalBadge(BadgeConfig badgeConfig)
    {
        GameObject badge = GameObject.Instantiate(this.normalBadgePrefab, new Vector3(-7, 0, 0), Quaternion.identity);
        badge.transform.SetParent(this.transform, false);
        BadgeController bc = badge.GetComponent<BadgeController>();
        bc.Init(badgeConfig);
    }

    public void SetBackgroundColor(ProductConfig config)
    { 
        // The colour is trimmed before it is checked and converted; a missing config, an empty
        // string or an invalid hex value all fall back to backgroundColorDefault.
        if (config != null && !String.IsNullOrEmpty(config.BackgroundColor)  && ColorHelper.IsHexColorValid(config.BackgroundColor.Trim()) )
            this.backgroundImage.color = ColorHelper.HexToColor(config.BackgroundColor.Trim());
        else
            this.backgroundImage.color = backgroundColorDefault;
    }

    public string Sku
    {
        get
        {
            // Uses the product name when the store knows it, otherwise the foreign id. These are
            // the same two identifiers HintProducts accepts.
            var sku = iABManager.IsProductAvailableInStore(product.Product.name) ? product.Product.name : product.Product.foreignId;
            return sku;
        }
        
    }

    public void MakePurchase()
    {
        // Without a subscriber the tap does nothing.
        if (OnRequestPurchase != null)
            OnRequestPurchase( this.product.Product , this);
    }

    public void SetPurchasingMode(bool isPurchasing)
    {
        this.buyingText.SetActive(isPurchasing);
        this.priceText.gameObject.SetActive(!isPurchasing);
    }
}
