using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// A kind of trade good carried in cargo holds; its title, description and icon come from the
/// asset's texts and resources.
/// </summary>
public class GoodInfo : Asset
{
}
