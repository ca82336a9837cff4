using System;
using UnityEngine;

/// <summary>
/// A store product, named like the purchase records it prices (CheaterDetector sums them).
/// </summary>
public class PurchaseInfo : Asset
{
	[SerializeField]
	float _realPrice;

	public float realPrice { get { return _realPrice; } }
}
