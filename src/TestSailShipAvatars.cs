/*
 * Test behaviour that puts a 2D avatar over each sail ship as targets are created. OnCreateTarget
 * clones an avatar under a root attached to the UI camera and picks the player's or the enemies'
 * texture. LateUpdate then moves each avatar every frame to its ship's screen position.
 */
using Vellatix;
using System.Collections.Generic;
using UnityEngine;

public class TestSailShipAvatars : MonoBehaviour
{
    [SerializeField] private Asset _avatarAsset;
    [SerializeField] private Texture2D _myAvatar;
    [SerializeField] private Texture2D _enemiesAvatar;

    private Camera _uiCamera;
    private Transform _root;
    private readonly List<ShipAvatar> _shipAvatars = new List<ShipAvatar>();

    void Start()
    {
        _uiCamera = Find.First<UICamera>().GetComponent<Camera>();
        // The root hangs off the UI camera, not this object, so OnDestroy has to remove it. A
        // local z of 45 places it in front of that camera.
        _uiCamera.transform.RecreateChild(ref _root, "avatars");
        _root.localPosition=new Vector3(0,0,45);
    }

    void OnEnable()
    {
        Messenger.AddListener<Target>(Target.EventType.CreateTarget, OnCreateTarget);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<Target>(Target.EventType.CreateTarget, OnCreateTarget);
    }

    void OnCreateTarget(Target target)
    {
        var sailShip = target.GetComponent<SailShip>();
        if (sailShip == null) return;
        var ship = target.GetComponentInParent<Ship>();
        if (ship == null) return;

        var isMe = target.party == SailController.instance.playerParty;
        var shipAvatar = new ShipAvatar()
        {
            isMe = isMe,
            target = target,
            ship = ship,
            avatar = _avatarAsset.LoadPrefab().Clone()
        };

        shipAvatar.texture = shipAvatar.avatar.GetComponentInChildren<UITexture>();

        shipAvatar.avatar.transform.ResetPRS(_root);

        shipAvatar.texture.mainTexture = isMe
                                             ? _myAvatar
                                             : _enemiesAvatar;

        _shipAvatars.Add(shipAvatar);
    }

    void LateUpdate()
    {
        var cam = Camera.main;

        // Entries are never removed. An avatar whose target was destroyed is only hidden, which
        // relies on Unity's null check for destroyed objects.
        foreach (var avatar in _shipAvatars)
        {

            if (avatar.target == null)
                avatar.avatar.ChangeActive(false);
            else
            {
                avatar.avatar.ChangeActive(true);

                var trans = avatar.target.transform;
                // Going through main-camera viewport coordinates and back out through the UI
                // camera keeps the avatar over the ship. A ship at the view's centre gives (0.5,
                // 0.5) and lands at the UI camera's centre; z is then set to the root's depth.
                var screen = cam.WorldToViewportPoint(trans.position);

                var pos = _uiCamera.ViewportToWorldPoint(screen);
                avatar.avatar.transform.position = pos.ChangeZ(_root.position.z);
            }
        }
    }

    void OnDestroy()
    {
        if (_root != null)
            Destroy(_root.gameObject);
    }

    class ShipAvatar
    {
        public bool isMe;
        public Target target;
        public Ship ship;
        public GameObject avatar;
        public UITexture texture;
    }
}
