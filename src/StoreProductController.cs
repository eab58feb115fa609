/*
 * Fills one store row from a StoreProduct. Init takes the price string from the IAP manager,
 * builds the header from the wallet amount plus the localized hints label in upper case, and picks
 * the icon through SetNumHints. SetBackgroundColor is a separate call.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using Syreza;

public class StoreProductController : MonoBehaviour 
{
	[HideInInspector]
	public string sku;

	public Text headerText;
	public Text priceText;
	public Text buyingLabel;
	public Image backgroundImage;
	public Color backgroundColorDefault;
	public Image icon;
	public Sprite sprite1;
	public Sprite sprite2;
	public Sprite sprite3;
	public Sprite sprite4;
	public GameObject divider;

	public StoreProduct product;
	[HideInInspector]
	public int rowId;

	public void Init(StoreProduct product)
	{
		WB2IAPManager iapManager = MasterCommander.Instance.IAPManager;
		Localization localization = MasterCommander.Instance.Localization;

		this.product = product;
		this.priceText.text = iapManager.GetPriceString (product.CommerceProduct);

		this.headerText.text = ""+product.CommerceProduct.walletAmount.amount + " " + localization.GetString("main_stats_hints").ToUpper();	
		SetNumHints((int)product.CommerceProduct.walletAmount.amount);
	}

	public void SetBackgroundColor(ProductConfig config){
		// A null config, empty text, or a hex string that fails validation after trimming falls
		// back to backgroundColorDefault.
		if(config != null 
		   && !string.IsNullOrEmpty(config.BackgroundColor) 
		   && ColorHelper.IsHexColorValid (config.BackgroundColor.Trim ())){
			backgroundImage.color = ColorHelper.HexToColor (config.BackgroundColor.Trim ());
		} else {
			backgroundImage.color = backgroundColorDefault;
		}
	}

	public void SetNumHints(int numHints)
	{
		Sprite spriteToUse = this.sprite1;

		// The thresholds are strict: 21 to 50 hints get sprite2, 51 to 100 get sprite3, and above
		// 100 get sprite4. So exactly 50 gives sprite2, and 20 or fewer keeps sprite1.
		if (numHints > 100)
			spriteToUse = this.sprite4;
		else if (numHints > 50)
			spriteToUse = this.sprite3;
		else if (numHints > 20)
			spriteToUse = this.sprite2;

		this.icon.sprite = spriteToUse;
	}
}
