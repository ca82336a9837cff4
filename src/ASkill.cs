using System;
using UnityEngine;

/// <summary>
/// A skill that improves a value of a ship's parts. The player's level of the skill (set through
/// ProfileSkills) lives in the asset's node, so it is saved with the profile. The well-known skills
/// are the ASkill assets named CannonRange, Damage, CannonRecharge and CritRate.
/// </summary>
public class ASkill : Asset
{
	/// <summary>
	/// Added to the caller's base value before scaling (lets a value with no base of its own, such
	/// as the crit rate, grow).
	/// </summary>
	[SerializeField]
	float _value;

	/// <summary>
	/// Relative change per level: 0.1 makes each level add 10%, a negative value shrinks (recharge).
	/// </summary>
	[SerializeField]
	float _kPerLevel;

	public static ASkill CannonRange { get { return Assets.GetItem<ASkill>("CannonRange"); } }
	public static ASkill Damage { get { return Assets.GetItem<ASkill>("Damage"); } }
	public static ASkill CannonRecharge { get { return Assets.GetItem<ASkill>("CannonRecharge"); } }
	public static ASkill CritRate { get { return Assets.GetItem<ASkill>("CritRate"); } }

	public int level
	{
		get { return GetInNode("level", n => n.int32, 0); }
		set { node["level"].int32 = value; }
	}

	/// <summary>
	/// Scales baseValue for the ship that owner belongs to: (baseValue + _value) * (1 + _kPerLevel *
	/// level), where level is the ship's upgrade level (ShipSkills) plus, on the player's ships, the
	/// player's level of this skill. Example: base 10, _value 0, _kPerLevel 0.1, ship level 1 and
	/// skill level 2 give 13.
	/// </summary>
	public float GetK(Component owner, float baseValue)
	{
		var totalLevel = 0;
		if (owner != null)
		{
			var shipSkills = ComponentUtils.GetParentComponent<ShipSkills>(owner);
			if (shipSkills != null)
			{
				totalLevel += shipSkills.shipLevel;
			}

			var sailShip = ComponentUtils.GetParentComponent<SailShip>(owner);
			if (sailShip != null && sailShip.isPlayerShip)
			{
				totalLevel += level;
			}
		}

		return (baseValue + _value) * (1f + _kPerLevel * totalLevel);
	}
}
