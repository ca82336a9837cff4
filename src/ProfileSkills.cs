using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's skill levels, on the Profile object. The levels themselves are kept by the skill
/// assets (ASkill.level, saved with the profile).
/// </summary>
public class ProfileSkills : MonoBehaviour
{
	/// <summary>
	/// Replaces every level: skills missing from levels go back to 0.
	/// </summary>
	public void SetLevels(Dictionary<ASkill, int> levels)
	{
		foreach (var skill in Assets.GetItems<ASkill>())
		{
			int level;
			skill.level = levels.TryGetValue(skill, out level) ? level : 0;
		}
	}
}
