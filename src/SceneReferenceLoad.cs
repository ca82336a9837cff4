/*
 * Asks Scenes to load the scene assigned in the inspector once this component starts.
 */
using UnityEngine;

using System;

using P31;

using Object = UnityEngine.Object;

public class SceneReferenceLoad : MonoBehaviour
{
	#region Inspector Variables

	[SerializeField] SceneInfo _scene = null;

	#endregion

	#region Methods

	void Start()
	{
		if(enabled)
		{
			Scenes.instance.LoadScene(_scene);
		}
	}
	#endregion
}
