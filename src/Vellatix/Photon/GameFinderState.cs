/*
 * Where a GameFinder's search stands: None while searching or idle, Stop while it is being
 * cancelled.
 */

namespace Vellatix.Photon
{
	public enum GameFinderState
	{
		None = 0,
		Stop = 1,
	}
}
