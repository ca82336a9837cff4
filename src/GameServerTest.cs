/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;


using P31;

using Json = Node;
using Object = UnityEngine.Object;

using Vellatix;

public class GameServerTest : MonoBehaviour
{
}
