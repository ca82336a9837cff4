/// <summary>
/// The crew of a fleet ship: it dies with the ship, so it is alive while the ship's Life is.
/// </summary>
public class ShipCrew
{
	Life _life;

	public ShipCrew(Life life)
	{
		_life = life;
	}

	public bool IsAlive()
	{
		return _life == null || _life.isAlive;
	}
}
