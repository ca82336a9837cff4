/*
 * Declares an empty component that has no fields or behaviour of its own.
 */
using UnityEngine;

using System;

using Object = UnityEngine.Object;

public class TestingModule : MonoBehaviour
{
}
