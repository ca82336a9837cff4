/*
 * Shows its root only while the UI's current frame is named MapMain. It checks after every frame
 * show, and once on Start for the frame already showing.
 */
using Vellatix;
using UnityEngine;

public class TestingNetworkButtonFindGame : MonoBehaviour
{
    [SerializeField] private GameObject _root;

    void Start()
    {
        OnPostShow();
    }

    void OnEnable()
    {
        Messenger.AddListener(UI.EventType.PostShow, OnPostShow);
    }

    void OnDisable()
    {
        Messenger.RemoveListener(UI.EventType.PostShow, OnPostShow);
    }

    void OnPostShow()
    {
        _root.ChangeActive(UI.instance.currentFrameInfo != null
                           && (UI.instance.currentFrameInfo.name == "MapMain"));
    }
}
