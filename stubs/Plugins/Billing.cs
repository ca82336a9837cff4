// Stand-in for the Prime31 In-App Billing plug-in's purchase record (GooglePurchase), which the
// game sends to its server for validation; and for the Tacticsoft table-view plug-in, whose
// namespace the game imports without using a type from it.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string orderId;
	public string packageName;
	public string productId;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
	public string developerPayload;
	public string purchaseToken;
	public string signature;
}

namespace Tacticsoft
{
	internal class TableViewStandIn
	{
	}
}
