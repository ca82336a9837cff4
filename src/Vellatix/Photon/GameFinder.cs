/*
 * Base for a matchmaking component in which a subclass supplies the search coroutine and the base
 * manages start, cancel and completion. StartFindGame starts the find operation and the subclass
 * coroutine, which must end by calling FinishFinding. StopFindGame, when cancelling is allowed,
 * halts that coroutine and runs C_StopFindGame. That coroutine waits out any room create or join,
 * leaves the room, then reports the find as failed and the stop as successful. Subclasses mark
 * non-cancellable phases through SetCanBeCanceled.
 */
using System.Collections;
using Vellatix;
using UnityEngine;

namespace Vellatix.Photon
{
	public class GameFinderOptions
	{
		
	}

	public abstract class GameFinder : MonoBehaviour
	{
		private GameFinderState _state;
		private GameNetwork _gameNetwork;
		private bool _canBeCanceled;
		private AsyncFunc<bool> _findRoomAsync;
		private AsyncFunc<bool> _stopFindRoomAsync;


		public GameFinderState state { get { return _state; } }
		
		protected GameNetwork gameNetwork { get { return _gameNetwork; } }
		protected bool canBeCanceled { get { return _canBeCanceled; } }

		
		private void Awake()
		{
			_findRoomAsync = new AsyncFunc<bool>();
			_stopFindRoomAsync = new AsyncFunc<bool>();
			// The GameNetwork instance is read once here, so it must already be registered when
			// this component awakes.
			_gameNetwork = GameNetwork.instance;
		}

		public bool CanStartFindRoom()
		{
			return !(_findRoomAsync.executed || _stopFindRoomAsync.executed);
		}
		
		public bool FindRoomStarted()
		{
			return _findRoomAsync.executed;
		}

		public bool StartFindGame(GameFinderOptions options, System.Action<bool> callback)
		{
			if (_findRoomAsync.executed)
			{
				Debug.LogError("Already started finding room");
				return false;
			}

			// Each new search starts cancellable and in the None state, whatever the previous
			// search left behind.
			SetCanBeCanceled(true);
			SetState(GameFinderState.None);
			_findRoomAsync.Start(callback);

			this.StartCoroutine(C_StartFindGame, options);

			return true;
		}

		public bool StopFindingStarted()
		{
			return _stopFindRoomAsync.executed;
		}
		
		public bool CanStopFinding()
		{
			// True only while a search is pending, no stop is pending and the subclass has not
			// disabled cancelling.
			return _findRoomAsync.executed
				   && !_stopFindRoomAsync.executed
				   && _canBeCanceled;
		}

		public bool StopFindGame(System.Action<bool> callback)
		{
			if (!_findRoomAsync.executed)
			{
				Debug.LogError("Finding room not started");
				return false;
			}

			if (_stopFindRoomAsync.executed)
			{
				Debug.LogError("Stop finding room already started");
				return false;
			}
			
			if (!_canBeCanceled)
			{
				Debug.LogError("Can't stop finding game on this state");
				return false;
			}
			
			_stopFindRoomAsync.Start(callback);
			SetState(GameFinderState.Stop);
			// The search coroutine is halted before the cleanup coroutine starts, so the two never
			// run together.
			this.StopCoroutine<GameFinderOptions>(C_StartFindGame);
			this.RestartCoroutine(C_StopFindGame);
			
			return true;
		}
		
		
		protected IEnumerator C_StopFindGame()
		{
			// Every wait also ends if Photon disconnects, so cleanup cannot wait on a lost
			// connection.
			while (_gameNetwork.photonConnected
			       && (_gameNetwork.CreatingRoom() || _gameNetwork.JoiningRoom()))
			{
				yield return 0;
			}

			if (_gameNetwork.photonConnected && _gameNetwork.inRoom && !_gameNetwork.LeavingRoom())
			{
				_gameNetwork.LeaveRoom(null);
			}

			while (_gameNetwork.photonConnected && (_gameNetwork.inRoom || _gameNetwork.LeavingRoom()))
			{
				yield return 0;
			}
			
			SetState(GameFinderState.None);
			SetCanBeCanceled(true);
			// The find callback receives false before the stop callback receives true.
			FinishFinding(false);

			_stopFindRoomAsync.Finish(true);
		}
		
		
		protected void FinishFinding(bool result)
		{
			// If no search is pending, AsyncFunc logs a warning and no callback runs.
			_findRoomAsync.Finish(result);
		}
		
		protected void SetState(GameFinderState state)
		{
			_state = state;
		}

		protected void SetCanBeCanceled(bool canBeCanceled)
		{
			_canBeCanceled = canBeCanceled;
		}
		
		/// <summary>
		/// Implementations must call FinishFinding with the result; otherwise the search remains
		/// pending and blocks new starts.
		/// </summary>
		protected abstract IEnumerator C_StartFindGame(GameFinderOptions options);
		

	}
}
