/// <summary>
/// A command handed to a message or question frame; the frame calls Execute when the player
/// accepts (or declines, for the decline command).
/// </summary>
public abstract class CodingCommand
{
	public abstract void Execute();
}
