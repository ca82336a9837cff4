/// <summary>
/// Something bought with real money through Purchases: its store product name, whether the store
/// may sell it again, its price, and what it gives once paid (Use).
/// </summary>
public interface IRealPurchase
{
	string name { get; }
	bool isConsumable { get; }
	float realPrice { get; }
	void Use();
}
