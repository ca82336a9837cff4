using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

[Flags]
public enum ShowOptions
{
	None = 0,
	Force = 1,
	HideImmediate = 2,
}
