/// <summary>
/// Pairs a skill with a level; plain fields with no checks.
/// </summary>
public class ServerProfileSkill
{
	public ASkill skill;
	public int level;
}
