/*
 * The battle room that the room types' prefabs carry (duel, infinite battle): a BattleRoom without
 * bots. The master's StartGame reaches every player through the server, so all of them mark the
 * game started and inited at the same server time; FinishGame leaves the room.
 */
using Vellatix.Photon;

public class NetworkBattleRoom : BattleRoom
{
	protected override void OnStartGame()
	{
		photonView.RPC<double>(GameStartedRpc, PhotonTargets.AllBufferedViaServer, PhotonNetwork.time);
	}

	/// <summary>
	/// RPC from the master: the game started at that server time.
	/// </summary>
	void GameStartedRpc(double time)
	{
		OnGameStarted();
		OnGameInited(time);
	}

	protected override void OnFinishGame()
	{
		GameNetwork network = GameNetwork.instance;
		if (network != null && network.CanLeaveRoom())
		{
			network.LeaveRoom(null);
		}
	}
}
