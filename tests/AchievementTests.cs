using UnityEngine;
using Xunit;

public class AchievementTests
{
	[Fact]
	public void ProgressOnlyRises()
	{
		World.Boot();
		AAchievment achievement = ScriptableObject.CreateInstance<AAchievment>();
		achievement.name = "RisingTest";
		achievement.currentValue = 3;
		achievement.currentValue = 2;
		Assert.Equal(3, achievement.currentValue);
		achievement.currentValue = 5;
		Assert.Equal(5, achievement.currentValue);
		Assert.Equal(3, achievement.previousValue);
	}
}
