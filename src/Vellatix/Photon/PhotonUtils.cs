/*
 * Extension helpers around Photon Unity Networking. The RPC overloads turn a delegate into the
 * method name Photon sends, so callers pass a method group instead of a string. The instantiate
 * helpers turn an Asset key into a resource path and spawn it as either a player-owned or a
 * room-owned object. The property helpers read and write player and room custom properties, with
 * guarded variants for the local player and the master client, and carry Hash values as strings.
 * The message-target helpers replace the set of objects that receive Photon's Mono callbacks.
 */
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Vellatix.Photon
{
    public static class PhotonUtils
    {
        #region RPCS

        /// <summary>
        /// Only the delegate's method name is sent, and the receiving side looks for a method with
        /// that name on the same PhotonView's components. Pass a method group of an RPC method,
        /// such as this.OnHit, rather than an anonymous function.
        /// </summary>
        public static void RPC(this PhotonView photonView, System.Delegate d, PhotonTargets targets,
                               params object[] parameters)
        {
            PhotonNetwork.RPC(photonView, d.Method.Name, targets, parameters);
        }

        /// <summary>
        /// The typed overloads below check the argument count and types against the target method's
        /// signature at compile time; PhotonNetwork.RPC still receives the arguments as an object
        /// array.
        /// </summary>
        public static void RPC(this PhotonView photonView, System.Action method, PhotonTargets targets)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targets);
        }

        /// <summary>
        /// A trailing PhotonMessageInfo parameter is not sent; Photon supplies it on the receiving
        /// client, so only the leading arguments are passed.
        /// </summary>
        public static void RPC(this PhotonView photonView, System.Action<PhotonMessageInfo> method,
                               PhotonTargets targets)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targets);
        }

        public static void RPC<T1>(this PhotonView photonView, System.Action<T1> method, PhotonTargets targets,
                                   T1 arg1)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targets, arg1);
        }

        public static void RPC<T1>(this PhotonView photonView, System.Action<T1, PhotonMessageInfo> method,
                                   PhotonTargets targets, T1 arg1)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targets, arg1);
        }

        public static void RPC<T1, T2>(this PhotonView photonView, System.Action<T1, T2> method, PhotonTargets targets,
                                       T1 arg1, T2 arg2)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targets, arg1, arg2);
        }

        public static void RPC<T1, T2>(this PhotonView photonView, System.Action<T1, T2, PhotonMessageInfo> method,
                                       PhotonTargets targets, T1 arg1, T2 arg2)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targets, arg1, arg2);
        }

        /// <summary>
        /// Same as the overloads above, but the call goes to one player instead of a PhotonTargets
        /// group.
        /// </summary>
        public static void RPC(this PhotonView photonView, System.Delegate d, PhotonPlayer targetPlayer,
                               params object[] parameters)
        {
            PhotonNetwork.RPC(photonView, d.Method.Name, targetPlayer, parameters);
        }

        public static void RPC(this PhotonView photonView, System.Action method, PhotonPlayer targetPlayer)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targetPlayer);
        }

        public static void RPC(this PhotonView photonView, System.Action<PhotonMessageInfo> method,
                               PhotonPlayer targetPlayer)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targetPlayer);
        }

        public static void RPC<T1>(this PhotonView photonView, System.Action<T1> method,
                                   PhotonPlayer targetPlayer, T1 arg1)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targetPlayer, arg1);
        }

        public static void RPC<T1>(this PhotonView photonView, System.Action<T1, PhotonMessageInfo> method,
                                   PhotonPlayer targetPlayer, T1 arg1)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targetPlayer, arg1);
        }

        public static void RPC<T1, T2>(this PhotonView photonView, System.Action<T1, T2> method,
                                       PhotonPlayer targetPlayer, T1 arg1, T2 arg2)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targetPlayer, arg1, arg2);
        }

        public static void RPC<T1, T2>(this PhotonView photonView, System.Action<T1, T2, PhotonMessageInfo> method,
                                       PhotonPlayer targetPlayer, T1 arg1, T2 arg2)
        {
            PhotonNetwork.RPC(photonView, method.Method.Name, targetPlayer, arg1, arg2);
        }

        #endregion RPCS

        #region Instantiate

        /// <summary>
        /// isSceneObject chooses InstantiateSceneObject, which makes a room-owned object, over
        /// Instantiate, which makes one owned by the local player. Both use group 0 and pass args
        /// as instantiation data that every client can read.
        /// </summary>
        public static GameObject PhotonInstantiate(this Asset item, string key, Vector3 position, Quaternion rotation,
                                                   bool isSceneObject, params object[] args)
        {
            return isSceneObject
                       ? PhotonNetwork.InstantiateSceneObject(item.GetResourcePath(key), position, rotation, 0, args)
                       : PhotonNetwork.Instantiate(item.GetResourcePath(key), position, rotation, 0, args);
        }

        /// <summary>
        /// Spawns at the world origin with no rotation.
        /// </summary>
        public static GameObject PhotonInstantiate(this Asset item, string key, bool isSceneObject, params object[] args)
        {
            return item.PhotonInstantiate(key, Vector3.zero, Quaternion.identity, isSceneObject, args);
        }

        /// <summary>
        /// Returns the T on the spawned root object, or null if the root has none; the object is
        /// still spawned on the network either way.
        /// </summary>
        public static T PhotonInstantiate<T>(this Asset item, string key, Vector3 position, Quaternion rotation,
                                             bool isSceneObject, params object[] args)
            where T : Component
        {
            return item.PhotonInstantiate(key, position, rotation, isSceneObject, args).GetComponent<T>();
        }

        public static T PhotonInstantiate<T>(this Asset item, string key, bool isSceneObject, params object[] args)
            where T : Component
        {
            return item.PhotonInstantiate(key, isSceneObject, args).GetComponent<T>();
        }

        #endregion Instantiate

        #region Properties

        /// <summary>
        /// Looks name up in the player's custom properties, and callers may omit defaultValue. The
        /// result is cast to T, so a stored value of another type throws InvalidCastException.
        /// </summary>
        public static T GetPlayerProperty<T>(this PhotonPlayer player, string name, [Optional] T defaultValue)
        {
            var hash = player.customProperties;
            return (T)hash.GetValue<object, object>(name, defaultValue);
        }

        /// <summary>
        /// Writes value into the hash from customProperties, then passes that whole hash to
        /// SetCustomProperties, so every existing key is sent again along with the changed one.
        /// </summary>
        public static void SetPlayerProperty(this PhotonPlayer player, string name, object value)
        {
            var hash = player.customProperties;

            hash.AddOrSet(name, value);

            player.SetCustomProperties(hash);
        }

        /// <summary>
        /// For any player other than the local one, logs an error and returns false without
        /// touching the properties.
        /// </summary>
        public static bool SetLocalPlayerProperty(this PhotonPlayer player, string name, object value)
        {
            if (!player.isLocal)
            {
                UnityEngine.Debug.LogError("Can't set property into other player");
                return false;
            }

            player.SetPlayerProperty(name, value);

            return true;
        }

        /// <summary>
        /// A missing or empty string property yields null, not an empty Hash; otherwise the text is
        /// parsed with Hash.FromString.
        /// </summary>
        public static Hash GetPlayerHash(this PhotonPlayer player, string name)
        {
            var str = player.GetPlayerProperty<string>(name, null);

            return string.IsNullOrEmpty(str)
                       ? null
                       : Hash.FromString(str);
        }

        /// <summary>
        /// Stores the ToString text that GetPlayerHash parses back; a null hash throws.
        /// </summary>
        public static void SetPlayerHash(this PhotonPlayer player, string name, Hash hash)
        {
            player.SetPlayerProperty(name, hash.ToString());
        }

        public static bool SetLocalPlayerHash(this PhotonPlayer player, string name, Hash hash)
        {
            return player.SetLocalPlayerProperty(name, hash.ToString());
        }

        /// <summary>
        /// Takes a RoomInfo, so it also works on a joined Room.
        /// </summary>
        public static T GetRoomProperty<T>(this RoomInfo room, string name, [Optional] T defaultValue)
        {
            var hash = room.customProperties;
            return (T)hash.GetValue<object, object>(name, defaultValue);
        }

        public static void SetRoomProperty(this Room room, string name, object value)
        {
            var hash = room.customProperties;

            hash.AddOrSet(name, value);

            room.SetCustomProperties(hash);
        }

        /// <summary>
        /// The check is PhotonNetwork.isMasterClient, not anything on the room. Other clients get a
        /// logged error and false.
        /// </summary>
        public static bool SetMaterRoomProperty(this Room room, string name, object value)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                UnityEngine.Debug.LogError("Can't set property into room - player is not master");
                return false;
            }

            room.SetRoomProperty(name, value);

            return true;
        }

        /// <summary>
        /// Maps the room's RID property to the GameRoomInfo asset with the same roomTypeId. A room
        /// without RID counts as id 0, and if no asset matches, the result is the default value.
        /// </summary>
        public static GameRoomInfo GetRoomInfo(this RoomInfo roomInfo)
        {
            const int defaultRoomTypeId = 0;
            var roomTypeId = roomInfo.GetRoomProperty<int>("RID", defaultRoomTypeId);
            return Assets.GetItems<GameRoomInfo>()
                         .FirstOrDefault(r => r.roomTypeId == roomTypeId);
        }

        /// <summary>
        /// Goes through the master-only setter, so on other clients it returns false and the room
        /// keeps its old RID.
        /// </summary>
        public static bool SetRoomInfo(this Room roomInfo, GameRoomInfo item)
        {
            return roomInfo.SetMaterRoomProperty("RID", item.roomTypeId);
        }

        #endregion Properties

        #region Message Targets

        /// <summary>
        /// Replaces the target set with exactly targets and drops any earlier ones.
        /// </summary>
        public static void SetPhotonMessageTargets(params GameObject[] targets)
        {
            PhotonNetwork.SendMonoMessageTargets = new System.Collections.Generic.HashSet<GameObject>(targets);
        }

        /// <summary>
        /// Builds a new set from the current targets plus the given ones. The current set must not
        /// be null, because Union is called on it.
        /// </summary>
        public static void AddPhotonMessageTargets(params GameObject[] targets)
        {
            var items = PhotonNetwork.SendMonoMessageTargets;
            PhotonNetwork.SendMonoMessageTargets = new System.Collections.Generic.HashSet<GameObject>(items.Union(targets).Distinct());
        }

        /// <summary>
        /// Builds a new set without the given objects; an object not in the set has no effect.
        /// </summary>
        public static void RemovePhotonMessageTargets(params GameObject[] targets)
        {
            var items = PhotonNetwork.SendMonoMessageTargets;
            PhotonNetwork.SendMonoMessageTargets = new System.Collections.Generic.HashSet<GameObject>(items.Except(targets));
        }

        #endregion Message Targets
    }
}
