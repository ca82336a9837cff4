using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public interface IUILod
{
	IEnumerable<UILodInfo> lods { get; }
}
