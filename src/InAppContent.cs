using Soomla.Store;

public class InAppContent
{
	// The coins that stars turn into.
	public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency("Coins", "Coins from stars", "currency_coin");
}
