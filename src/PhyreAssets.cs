using Soomla.Store;

/// <summary>
/// Contains all information about your application.
/// PhyreAssets is required for your store to work properly.
/// </summary>
public class PhyreAssets : IStoreAssets  
{
	/// <summary>
	/// The item id "crystalCurrencies" is what both packs name as their currency.
	/// </summary>
	public static VirtualCurrency
		CRYSTALCurrencies = new VirtualCurrency(
			"Crystal",			// name
			"",					// description
			"crystalCurrencies"	// item id
		);

	/// <summary>
	/// Product ids must match the store listings; CRYSTAL1_PRODUCT_ID and CRYSTAL2_PRODUCT_ID
	/// repeat them as constants.
	/// </summary>
	public static VirtualCurrencyPack
		CRYSTAL_PACK1 = new VirtualCurrencyPack(
			"1 crystal",						// name
			"",									// description
			"crystal",							// item id
			1,									// number of currencies in the pack
			"crystalCurrencies",				// the currency associated with this pack
			new PurchaseWithMarket(
				"crystal", 	// App Store/Google Play product ID
				0.50  		// Localized price (needed on iOS)
			)
		);

	public static VirtualCurrencyPack
		CRYSTAL_PACK2 = new VirtualCurrencyPack(
			"5 crystals",						// name
			"",									// description
			"crystal_1",						// item id
			5,									// number of currencies in the pack
			"crystalCurrencies",				// the currency associated with this pack
			new PurchaseWithMarket(
				"crystal_1", 	// App Store/Google Play product ID
				2.50  		// Localized price (needed on iOS)
			)
		);

	public const string CRYSTAL_PRODUCT_ID = "crystalCurrencies";
	public const string CRYSTAL1_PRODUCT_ID = "crystal";
	public const string CRYSTAL2_PRODUCT_ID = "crystal_1";

	/// <summary>
	/// Soomla uses this number to detect changed assets, so raise it whenever packs or currencies
	/// change.
	/// </summary>
	public int GetVersion() 
	{
		return 0;
	}

	public VirtualCurrency[] GetCurrencies() 
	{
		return new VirtualCurrency[]{CRYSTALCurrencies};
	}
		
	public VirtualGood[] GetGoods() 
	{
		return new VirtualGood[]{};
	}
		
	public VirtualCurrencyPack[] GetCurrencyPacks() 
	{
		return new VirtualCurrencyPack[]{CRYSTAL_PACK1,CRYSTAL_PACK2};
	}

	public VirtualCategory[] GetCategories() 
	{
		return new VirtualCategory[]{};
	}
}
