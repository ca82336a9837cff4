/*
 * Wraps a PhotonPlayer. Id, name, local and master flags read through to the live Photon object,
 * while connected starts true and is cleared only by OnDisconnect.
 */
namespace Vellatix.Photon
{
    public class RoomPlayer
    {
        public readonly PhotonPlayer photonPlayer;

        public RoomPlayer(PhotonPlayer photonPlayer)
        {
            this.photonPlayer = photonPlayer;
            this.connected = true;
        }
        public int id { get { return this.photonPlayer.ID; } }
        public virtual string userName { get { return this.photonPlayer.name; } }
        public bool isLocal { get { return this.photonPlayer.isLocal; } }
        public bool isMaster { get { return this.photonPlayer.isMasterClient; } }
        public bool connected { get; protected set; }
        public void OnDisconnect()
        {
            this.connected = false;
        }
    }
}
