/// <summary>
/// Holds only the coin count required for an item, and is passed through ShieldItemPurchase.
/// </summary>
public class PowerupItemData
{
	public int requiredCoin;
}
