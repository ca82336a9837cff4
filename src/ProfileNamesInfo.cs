using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// One word list for generated player names; Profile takes a random word from each list, lists
/// ordered by asset name.
/// </summary>
public class ProfileNamesInfo : Asset
{
	public string[] names;
}
