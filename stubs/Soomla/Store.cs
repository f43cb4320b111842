// A stand-in for the store's inventory, outside code that no registry serves: a currency and the balance of an
// item, kept in PlayerPrefs under the item's id. It sells nothing; the game only gives coins.
using UnityEngine;

namespace Soomla.Store
{
	public class VirtualCurrency
	{
		public string Name;
		public string Description;
		public string ItemId;

		public VirtualCurrency(string _name, string _description, string _itemId)
		{
			Name = _name;
			Description = _description;
			ItemId = _itemId;
		}
	}

	public class StoreInventory
	{
		public static void GiveItem(string _itemId, int _amount)
		{
			PlayerPrefs.SetInt(_itemId, PlayerPrefs.GetInt(_itemId) + _amount);
		}
	}
}
