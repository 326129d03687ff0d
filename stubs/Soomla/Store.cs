// Stand-in for the Soomla store SDK (not available here): the asset types PhyreAssets builds and
// SoomlaStore.Initialize, which keeps the store's currencies and packs for lookup. Nothing buys.
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name, Description, ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class PurchaseWithMarket
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class VirtualCurrencyPack : VirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;
		public PurchaseWithMarket PurchaseType;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseWithMarket purchaseType)
			: base(name, description, itemId)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
			PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : VirtualItem
	{
		protected VirtualGood(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class VirtualCategory
	{
	}

	public static class SoomlaStore
	{
		public static List<VirtualItem> Items = new List<VirtualItem>();

		public static void Initialize(IStoreAssets storeAssets)
		{
			Items.Clear();
			Items.AddRange(storeAssets.GetCurrencies());
			Items.AddRange(storeAssets.GetGoods());
			Items.AddRange(storeAssets.GetCurrencyPacks());
		}

		public static VirtualItem GetItemByItemId(string itemId)
		{
			// An unknown id gives null in this stub, unlike Soomla's StoreInfo.GetItemByItemId,
			// which throws VirtualItemNotFoundException.
			return Items.FirstOrDefault(x => x.ItemId == itemId);
		}
	}
}
