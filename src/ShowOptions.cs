/*
 * Bit flags tested by UI.Show and ShowPrev; None sets neither Force nor HideImmediate.
 */
using System;
using UnityEngine;

[Flags]
public enum ShowOptions
{
	None = 0,
	Force = 1,
	HideImmediate = 2,
}
