using UnityEngine;

public class MapGizmos : MonoBehaviour
{
	
}
