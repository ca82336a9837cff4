using System;
using UnityEngine;

/// <summary>
/// A floating crate of goods that a Harvester picks up. The good is the asset the crate stands for
/// (AssetResourceUtils.GetAsset); count is how many are still in it.
/// </summary>
public class Crate : MonoBehaviour
{
	[SerializeField]
	private int _count = 1;
	/// <summary>
	/// Set when the crate is picked up and gone even if the cargo can't take all of it.
	/// </summary>
	[SerializeField]
	private bool _destroyIfFull;

	public bool destroyIfFull { get { return _destroyIfFull; } }
	public int count { get { return _count; } set { _count = value; } }
}
