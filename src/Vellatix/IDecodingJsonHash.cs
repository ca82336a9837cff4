using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Vellatix
{
	public interface IDecodingJsonHash
	{
		void Decode(Hash hash);
	}
}
