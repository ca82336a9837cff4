using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// A store product, named like the purchase records it prices (CheaterDetector sums them).
/// </summary>
public class PurchaseInfo : Asset
{
	[SerializeField]
	float _realPrice;

	public float realPrice { get { return _realPrice; } }
}
