/// <summary>
/// Can refuse a tapped cell as the ship's target: Map asks every one in the scene.
/// </summary>
public interface IMapBlocker
{
	bool CanSetTarget(int index);
}
