using UnityEngine;
using System;
using LanvoRix.Tracking;

public class ShopItem : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// The 260 px size is applied to the IAP pack icon by EnlargeIcon, overriding the pixel-perfect
	/// size.
	/// </summary>
	private const int IAPIconSize = 260;
	private const int IAPFontSize = 40;
	private const int RegularFontSize = 32;
	private const int IAPOldPriceFontSize = 33;

	private const string DefaultIAPBackground = "buildingoption_back_rays";
	private const string PressedIAPBackground = "buildingoption_back_pressed_rays";
	private const string DefaultRegularBackground = "buildingoption_back";
	private const string PressedRegularBackground = "buildingoption_back_pressed";

	#endregion

	#region Components

	public UILabel Title;
	public UILabel Price;

	public UI2DSprite Icon2D;
	public UISprite Icon;

	public UIToggleImages CashGoldToggle;
	public UISprite Lock;
	public UIButton Button;

	public UISprite IsNewBanner;

	public UISprite DiscountSprite;
	public UILabel DiscountLabel;

	public UISprite SaleBanner;
	public UILabel OldPriceLabel;
	public UISprite StrikeSprite;

	public UIButton ImgButton;

	#endregion

	#region Properties

	public GameObject CachedGO { get; private set; }

	public object Item;
	#endregion

	#region Private Properties
	private Action<ShopItem> _onClick;
	private Rect _originalIconArea;
	private Material _greyMaterial;
	#endregion

	#region Unity

	private void Awake()
	{
		CachedGO = gameObject;

		// Store the width and height of the 2d icon so we know the max area that the icon can be without being deformed
		_originalIconArea = new Rect(0, 0, Icon2D.width, Icon2D.height);

		// A single grey material is created per item and reused for every locked building shown in
		// this slot.
		_greyMaterial = new Material(Shader.Find("Unlit/Transparent Greyscale (SoftClip)"));
	}

	private void OnDestroy()
	{
		Destroy(_greyMaterial);
	}

	#endregion

	#region Public

	/// <summary>
	/// Enlarges the icon, useful for IAPs.
	/// </summary>
	public void EnlargeIcon()
	{
		// EnlargeIcon runs after MakePixelPerfect, so the fixed size replaces the sprite's native
		// size.
		Icon.transform.localPosition = new Vector3(0, 5, 0);

		Icon.SetDimensions(IAPIconSize, IAPIconSize);
	}

	/// <summary>
	/// Initialize the shop item.
	/// </summary>
	/// <param name="item">The item (could be a CIGBuilding, a TROTOStoreProduct or a ShopItemInfo).</param>
	/// <param name="clickCallback">The action called when the item is clicked.</param>
	/// <param name="allSourceItems">The complete list for which the shopItem is a part of, without this the sales information wont be generated correctly.</param>
	public void Init(object item, Action<ShopItem> clickCallback, object[] allSourceItems = null)
	{
		Item = item;
		_onClick = clickCallback;

		if (item == null)
		{
			InitWithNull();
		}
		else if (item is CIGBuilding)
		{
			InitWithBuilding((CIGBuilding)item);
		}
		else if (item is CIG.TROTOStoreProduct)
		{
			InitWithStoreProduct((CIG.TROTOStoreProduct)item, allSourceItems);
		}
		else if (item is ShopItemInfo)
		{
			InitWithInfo((ShopItemInfo)item);
		}
	}

	public void OnClicked()
	{
		if (_onClick != null)
		{
			_onClick(this);
		}
	}

	#endregion

	#region Private

	/// <summary>
	/// Initialize the actual shop item with null values, hiding all the components.
	/// </summary>
	private void InitWithNull()
	{
		// A null item hides the background and contents, but ImgButton stays enabled, so the slot
		// can still be clicked.
		gameObject.GetComponent<UISprite>().enabled = false;

		Title.enabled = false;
		Price.enabled = false;
		Icon2D.enabled = false;
		Icon.enabled = false;

		SaleBanner.enabled = false;
		OldPriceLabel.enabled = false;
		StrikeSprite.enabled = false;

		CashGoldToggle.enabled = false;

		Lock.enabled = false;
		Button.enabled = false;
		ImgButton.isEnabled = true;

		IsNewBanner.enabled = false;

		DiscountLabel.enabled = false;
		DiscountSprite.enabled = false;
	}

	/// <summary>
	/// Initialize the actual shop item with building values, displaying all the available components.
	/// </summary>
	/// <param name="building">The building to display.</param>
	private void InitWithBuilding(CIGBuilding building)
	{
		LanvoRix.Currencies cost = LanvoRix.Currencies.Zero;
		bool locked = false;

		Title.text = Localization.Get(building.LocalizationKey);
		locked = !building.IsUnlocked;
		cost = building.PurchasePrice;

		gameObject.GetComponent<UISprite>().enabled = true;

		Title.enabled = true;
		Price.enabled = true;
		Icon2D.enabled = true;
		Icon.enabled = false;

		Lock.enabled = locked;
		CashGoldToggle.enabled = !locked;
		Button.enabled = !locked;
		ImgButton.isEnabled = !locked;

		IsNewBanner.enabled = CIGGameStats.Instance.IsNewBuilding(building.CachedName);

		// Icon is disabled twice here, so removing either line leaves it disabled.
		Icon.enabled = false;

		SaleBanner.enabled = false;
		OldPriceLabel.enabled = false;
		StrikeSprite.enabled = false;

		DiscountLabel.enabled = false;
		DiscountSprite.enabled = false;

		Title.color = Color.white;
		Icon2D.material = null;
		Icon2D.sprite2D = building.Prefab.GetComponent<SpriteRenderer>().sprite;
		Icon2D.depth = 25;

		// For example, a 300x150 sprite in a 200x200 area would become 200x100 if ScaleSprite
		// keeps the aspect ratio.
		Rect area = CIGUtilities.ScaleSprite(_originalIconArea, Icon2D.sprite2D);

		Icon2D.width = (int)area.width;
		Icon2D.height = (int)area.height;

		if (locked)
		{
			Icon2D.material = _greyMaterial;
		}

		// Any approximate Gold amount makes the price show in gold; otherwise the cash value is
		// shown.
		bool isCash = cost.ContainsApproximate("Gold") ? false : true;
		CashGoldToggle.Toggle(isCash);

		// Locked buildings show the unlock level in place of a price.
		Price.text = (locked ? string.Format("{0} {1}", Localization.Get("level"), building.unlockLevel) : LanvoRix.Formatter.Instance.GameCurrency(isCash ? cost.GetValue("Cash") : cost.GetValue("Gold")));

		DisplayRegularItem();
	}

	/// <summary>
	/// Initialize the actual shop item with store product values, displaying all the available components.
	/// </summary>
	/// <param name="product">The store product to display.</param>
	private void InitWithStoreProduct(CIG.TROTOStoreProduct product, object[] allSourceItems = null)
	{
		LanvoRix.Currencies cost = product.Currencies;
		bool product_is_sale = product.IsSale;

		decimal amount = 0;
		string resourcePrefix;
		int index;

		// Reads 'amount', which is assigned before each call, so calcDiscount must run after the
		// amount is set.
		Action<string> calcDiscount = (currencyType) =>
		{
			if (allSourceItems != null)
			{
				// Determine the cheapest item of the same currencyType
				decimal cheapestPrice = decimal.MaxValue;
				decimal cheapestAmount = decimal.MaxValue;
				bool productIsCheapest = true;

				for (int j = 0; j < allSourceItems.Length; j++)
				{
					var i = allSourceItems[j];
					if (i is CIG.TROTOStoreProduct)
					{
						var p = (CIG.TROTOStoreProduct)i;
						LanvoRix.Currencies c = p.Currencies;

						// Filter out invalid prices so we dont calculate incorrect sales
						if (p.Price != 0 && p.Price < cheapestPrice && c.ContainsApproximate(currencyType)) // Make sure that we dont divide by zero and that were only using least expensive items
						{
							cheapestPrice = p.Price;
							// Each new minimum overwrites the flag, so it ends true only if this
							// product is the final cheapest; with no match it stays true.
							productIsCheapest = (p == product);

							cheapestAmount = c.GetValue(currencyType);
						}
					}
				}

				// Free or near-zero products never show a discount badge.
				DiscountLabel.enabled = !productIsCheapest && product.Price > (decimal)0.000001;
				DiscountSprite.enabled = !productIsCheapest && product.Price > (decimal)0.000001;

				// With no matching product, cheapestAmount stays decimal.MaxValue, so the label
				// keeps its old text while hidden.
				if (amount > 0 && cheapestAmount > 0)
				{
					//Price per unit of this product
					decimal equalAmount = product.Price / amount;
					//Price per unit of the cheapest product
					decimal discountMultiplayer = cheapestPrice / cheapestAmount;
					//The discount is the part of the cheapest unit price that is saved.
					decimal discountPercent = 1 - equalAmount / discountMultiplayer;

					DiscountLabel.text = "-" + LanvoRix.Formatter.Instance.Percentage((float)discountPercent);
				}
			}
		};

		// Determine the product type and determine its grade
		if (cost.ContainsApproximate("Cash"))
		{
			amount = cost.GetValue("Cash");
			resourcePrefix = "cash_pack";

			// Sale packs are graded by half their amount, so a doubled sale pack keeps the icon of
			// its base size.
			decimal calcAmount = product_is_sale ? amount / 2.0m : amount;

			// Grades 1 to 6 are picked by upper bounds; for example, 400000 cash becomes
			// "cash_pack2".
			if (calcAmount < 300000.0m) index = 1;
			else if (calcAmount < 1000000.0m) index = 2;
			else if (calcAmount < 2500000.0m) index = 3;
			else if (calcAmount < 5000000.0m) index = 4;
			else if (calcAmount < 10000000.0m) index = 5;
			else index = 6;

			calcDiscount("Cash");
		}
		else if (cost.ContainsApproximate("Gold"))
		{
			amount = cost.GetValue("Gold");
			resourcePrefix = "gold_pack";

			decimal calcAmount = product_is_sale ? amount / 2.0m : amount;

			if (calcAmount < 20.0m) index = 1;
			else if (calcAmount < 50.0m) index = 2;
			else if (calcAmount < 100.0m) index = 3;
			else if (calcAmount < 300.0m) index = 4;
			else if (calcAmount < 750.0m) index = 5;
			else index = 6;

			calcDiscount("Gold");
		}
		else
		{
			// For any other currency resourcePrefix is null and index is 0, so the sprite name
			// becomes "0".
			amount = 0;
			resourcePrefix = null;
			index = 0;

			DiscountLabel.enabled = false;
			DiscountSprite.enabled = false;
		}

		gameObject.GetComponent<UISprite>().enabled = true;

		Title.enabled = true;
		Title.text = LanvoRix.Formatter.Instance.GameCurrency(amount);
		Price.text = product.FormattedPrice;

		Lock.enabled = false;
		CashGoldToggle.enabled = false;
		Button.enabled = true;
		ImgButton.isEnabled = true;

		Icon2D.enabled = false;

		IsNewBanner.enabled = false;

		Icon.enabled = true;
		Icon.spriteName = string.Format("{0}{1}", resourcePrefix, index);

		Icon.MakePixelPerfect();
		EnlargeIcon();
		DisplayIAPItem();

		SaleBanner.enabled = product_is_sale;
		OldPriceLabel.enabled = product_is_sale;
		StrikeSprite.enabled = product_is_sale;

		if (product_is_sale)
		{
			// The old price shown is half the current amount, which matches the halving used for
			// grading.
			OldPriceLabel.text = LanvoRix.Formatter.Instance.GameCurrency(amount / 2);

			// The strike sprite is sized to the label after its text is set, so it covers the
			// whole old price.
			StrikeSprite.width = OldPriceLabel.width;
			StrikeSprite.height = OldPriceLabel.height;
		}
	}

	/// <summary>
	/// Initialize the actual shop item with info values, displaying all the available components.
	/// </summary>
	/// <param name="info">The info to display.</param>
	private void InitWithInfo(ShopItemInfo info)
	{
		gameObject.GetComponent<UISprite>().enabled = true;

		Icon2D.enabled = false;

		// The sale banner appears only on the "free_gold" entry, and only while the web service
		// sale list contains "offerwall".
		SaleBanner.enabled = info.Icon == "free_gold" && CIGWebService.Instance.Sale.Contains("offerwall");
		OldPriceLabel.enabled = false;
		StrikeSprite.enabled = false;

		CashGoldToggle.enabled = false;

		Lock.enabled = false;
		Button.enabled = true;
		ImgButton.isEnabled = true;

		IsNewBanner.enabled = false;

		DiscountLabel.enabled = false;
		DiscountSprite.enabled = false;

		if (string.IsNullOrEmpty(info.Title))
		{
			Title.enabled = false;
		}
		else
		{
			Title.enabled = true;
			Title.text = info.Title;
		}

		if (string.IsNullOrEmpty(info.Icon))
		{
			Icon.enabled = false;
		}
		else
		{
			Icon.enabled = true;
			Icon.spriteName = info.Icon;

			Icon.MakePixelPerfect();

			// The icon is shrunk to fit the original icon area without changing its proportions.
			Rect newArea = CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(_originalIconArea, new Rect(0, 0, Icon.width, Icon.height));

			Icon.width = Mathf.RoundToInt(newArea.width);
			Icon.height = Mathf.RoundToInt(newArea.height);
		}

		// Entries with a price are styled like IAPs; entries without one use the regular look.
		if (string.IsNullOrEmpty(info.Price))
		{
			Price.enabled = false;
			DisplayRegularItem();
		}
		else
		{
			Price.enabled = true;
			Price.text = info.Price;
			DisplayIAPItem();
		}
	}

	/// <summary>
	/// Displays the item as an IAP.
	/// </summary>
	private void DisplayIAPItem()
	{
		Title.fontSize = IAPFontSize;
		Price.fontSize = IAPFontSize;

		Price.alignment = NGUIText.Alignment.Left;
		Price.effectStyle = UILabel.Effect.Shadow;

		// Old-price styling is applied only while a sale is running; otherwise the label keeps its
		// previous style.
		if (CIGSaleManager.Instance.CurrentSale.HasSale)
		{
			OldPriceLabel.color = Color.white;
			OldPriceLabel.fontSize = IAPOldPriceFontSize;
			OldPriceLabel.effectStyle = UILabel.Effect.Shadow;
		}

		Button.normalSprite = DefaultIAPBackground;
		Button.hoverSprite = DefaultIAPBackground;
		Button.pressedSprite = PressedIAPBackground;
	}

	/// <summary>
	/// Displays the item as a regular item, without a price.
	/// </summary>
	private void DisplayRegularItem()
	{
		Title.fontSize = RegularFontSize;
		Price.fontSize = RegularFontSize;

		Price.alignment = NGUIText.Alignment.Center;
		Price.effectStyle = UILabel.Effect.None;

		Button.normalSprite = DefaultRegularBackground;
		Button.hoverSprite = DefaultRegularBackground;
		Button.pressedSprite = PressedRegularBackground;
	}
	#endregion

	#region Structs

	/// <summary>
	/// Holds all the info for the ShopItem.
	/// </summary>
	public class ShopItemInfo
	{
		public string Title;
		public string Icon;
		public string Price;
		public Action Action;

		public ShopItemInfo(string title, string icon, string price, Action action)
		{
			this.Title = title;
			this.Icon = icon;
			this.Price = price;
			this.Action = action;
		}
	}

	#endregion
}
