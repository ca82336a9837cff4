/*
 * Holds only a serialized UIFrameInfo reference and has no behaviour.
 */
using UnityEngine;

public class TestingNetworkModule : MonoBehaviour
{
    [SerializeField] private UIFrameInfo _startOnlineFrame;
}
