/*
 * Drives the sea battle end to end through the Sea helper. Sea boots a device, starts a quest the
 * way its start button does, finds the player's ship and the enemy target, and presses ability
 * buttons by message. Every BattleTests case calls Sea.Boot and then Sea.Play before it reads the
 * player's ship, the enemy or their batteries. The tests advance time only through World.RunUntil
 * and the PlayerLoop run methods.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The sea battle as the player plays it.</summary>
static class Sea
{
	/// <summary>
	/// Quest and Shown look items up by asset name through Assets.GetItem. Shown is true only while
	/// UI reports that frame as showed.
	/// </summary>
	public static QuestInfo Quest(string name) => Assets.GetItem<QuestInfo>(name);
	public static bool Shown(string frame) => UI.instance.IsShowed(Assets.GetItem<UIFrameInfo>(frame));
	public static SailShip Player => ProfileSailShips.instance.currentPlayerShip;
	/// <summary>
	/// First throws InvalidOperationException when no Target belongs to the Enemy party. Enemy
	/// therefore fails loudly, rather than returning null, if it is read before a battle holds an
	/// enemy.
	/// </summary>
	public static Target Enemy => Object.FindObjectsOfType<Target>().First(t => t.party == Party.Enemy);

	/// <summary>A new device, booted until the start quest's window is up.</summary>
	public static void Boot()
	{
		World.Boot();
		// Boot treats the start quest's window coming up as the end of booting.
		World.RunUntil(() => Shown("QuestStart"));
	}

	/// <summary>Waits for the frame and presses its close button.</summary>
	public static void Close(string frame)
	{
		World.RunUntil(() => Shown(frame));
		// The frame's current instance is found through the layer of its UIFrameInfo, and Hide is
		// sent to it by message.
		UI.instance.GetCurrentFrame(Assets.GetItem<UIFrameInfo>(frame).layer).SendMessage("Hide");
	}

	/// <summary>Starts the battle quest as its start button does and waits for the battle.</summary>
	public static void Play(QuestInfo quest)
	{
		Storyline.instance.StartPlayQuest(quest);
		// Checking args against the quest ties the wait to this quest's battle, not merely to any
		// Battle scene being Ready.
		World.RunUntil(() => Scenes.instance.state == Scenes.SceneState.Ready && Scenes.instance.currentScene.name == "Battle" && Scenes.instance.args == quest);
	}

	/// <summary>Presses the ability's button.</summary>
	public static void Use<T>() where T : Ability => Object.FindObjectOfType<T>().SendMessage("UseAbility");

	/// <summary>Calls the sea monster until the enemy (60 life, 20 a call) sinks.</summary>
	public static void SinkEnemy()
	{
		// Three calls at 20 damage each cover the 60 life. Each call waits until no
		// TentaclesController is left, so the next call starts only after the previous tentacles
		// are gone.
		for (int i = 0; i < 3; i++)
		{
			Use<TentacleAbility>();
			// The null comparison uses Unity's overloaded equality, which is true when none is
			// found and also once the found object is destroyed.
			World.RunUntil(() => Object.FindObjectOfType<TentaclesController>() == null);
		}
	}
}

public class BattleTests
{
	[Fact]
	public void TheFirstBattleIsWonBySinkingTheEnemy()
	{
		Sea.Boot();
		QuestInfo start = DefaultAssets.startQuest;
		Sea.Play(start);
		Assert.Same(Profile.instance.GetActiveShip().transform, Sea.Player.transform.parent); // sails for the fleet's ship
		// Sorted names expect exactly two textures during the battle, one avatar for each side.
		Assert.Equal(new[] { "EnemyAvatar", "MyAvatar" }, Object.FindObjectsOfType<UITexture>().Select(t => t.mainTexture.name).OrderBy(n => n));

		Target enemy = Sea.Enemy;
		Life life = enemy.GetComponentInParent<Life>();
		// One call and one second of play must leave the enemy's Life at 20 damage and its
		// SailShip stunned.
		Sea.Use<TentacleAbility>();
		PlayerLoop.RunSeconds(1f);
		Assert.Equal(20f, life.damage); // once a call, though the tentacles stay
		Assert.True(enemy.GetComponent<SailShip>().isStunned);

		// Once SinkEnemy returns, the enemy must carry a DiedShip, be detached, and have no
		// Battery left; then the start quest must reach Completed.
		Sea.SinkEnemy();
		DiedShip wreck = enemy.GetComponent<DiedShip>();
		Assert.Null(wreck.transform.parent); // left with the scene
		Assert.Null(enemy.GetComponentInChildren<Battery>());
		World.RunUntil(() => start.state == QuestState.Completed);

		PlayerLoop.RunSeconds(20f);
		// wreck == null uses Unity's overloaded operator, which is true once the object is
		// destroyed; Assert.Null would test the C# reference, which stays non-null. Twenty seconds
		// after the win, the wreck must be gone.
		Assert.True(wreck == null);
		Assert.Single(Object.FindObjectsOfType<UITexture>()); // the enemy's avatar is hidden
	}

	[Fact]
	public void TheLastShipSunkSinksAwayFromTheFleetAndLosesTheBattle()
	{
		Sea.Boot();
		Sea.Play(DefaultAssets.startQuest);
		SailShip player = Sea.Player;
		Life life = player.GetComponentInParent<Life>();
		DropPoint mortar = Object.FindObjectOfType<DropPoint>();
		// Up to 30 drops, 1.5 seconds apart, stopping as soon as the player's Life reports not
		// alive; the cap keeps the loop finite if the ship never sinks.
		for (int i = 0; i < 30 && life.isAlive; i++)
		{
			mortar.Drop(Resources.Load<CannonBall>("Prefabs/Battle/CannonBall"), 1000f, 10f);
			PlayerLoop.RunSeconds(1.5f);
		}
		// A loss is signalled by the QuestLose frame. After it, the player's ship must be
		// detached, carry a DiedShip and no longer be the current ship, and the start quest must
		// not be Completed.
		World.RunUntil(() => Sea.Shown("QuestLose"));
		Assert.Null(player.transform.parent); // the wreck leaves the fleet's ship
		Assert.NotNull(player.GetComponent<DiedShip>());
		Assert.Null(ProfileSailShips.instance.currentPlayerShip);
		Assert.NotEqual(QuestState.Completed, DefaultAssets.startQuest.state);
	}

	[Fact]
	public void ABatteryFiresOnlyWhenRechargedAndAnnouncesOnlyThePlayersShots()
	{
		Sea.Boot();
		Sea.Play(DefaultAssets.startQuest);
		int fired = 0;
		// count is kept in a variable so that the same delegate can be removed in finally.
		Action count = () => fired++;
		Messenger.AddListener(Battery.EventType.Fire, count);
		try
		{
			Battery mine = Sea.Player.GetComponentInChildren<Battery>(), theirs = Sea.Enemy.GetComponentInChildren<Battery>();
			// Both batteries must be ready first, or the first player shot would not count.
			World.RunUntil(() => mine.readyToFire && theirs.readyToFire);
			mine.FireAt(Sea.Enemy.transform.position);
			mine.FireAt(Sea.Enemy.transform.position); // still recharging
			theirs.FireAt(Sea.Player.transform.position);
			// Only one event is expected. The second player shot came while recharging, and the
			// enemy's shot fires but raises no announcement.
			Assert.Equal(1, fired);
			PlayerLoop.RunFrames(5);
			Assert.Equal(8, Object.FindObjectsOfType<CannonBall>().Length); // two volleys of two guns each
			World.RunUntil(() => mine.readyToFire);
			mine.FireAt(Sea.Enemy.transform.position);
			// After recharging, a further player shot raises the count to 2.
			Assert.Equal(2, fired);
		}
		finally
		{
			// Removing the listener in finally keeps the counter off Messenger after the test,
			// even when an assertion fails.
			Messenger.RemoveListener(Battery.EventType.Fire, count);
		}
	}

	[Fact]
	public void BatteryFirePointRules()
	{
		Sea.Boot();
		Sea.Play(DefaultAssets.startQuest);
		Battery battery = Sea.Player.GetComponentInChildren<Battery>();
		Transform t = battery.transform;
		World.RunUntil(() => battery.readyToFire);
		// Aim takes a target in the battery's local x and z, turns it into a world point, and
		// passes it to GetFirePoint with Vector3.zero as the second argument; p receives the
		// chosen fire point.
		bool Aim(float x, float z, out Vector3 p) => battery.GetFirePoint(t.TransformPoint(new Vector3(x, 0f, z)), Vector3.zero, out p);

		Assert.True(Aim(0f, 8f, out Vector3 point)); // ahead, in range: the target itself
		Assert.True((point - t.TransformPoint(new Vector3(0f, 0f, 8f))).magnitude < 0.1f);
		// (2, 1.5) lies 2.5 away, about 53 degrees off the bore, which is allowed only because it
		// is close.
		Assert.True(Aim(2f, 1.5f, out _)); // close by: up to 80 degrees off
		Assert.True(Aim(5f, 7f, out point)); // 35 degrees off but close ahead: aimed nearer the bore
		// The aimed point's local x must be 2.5 to one decimal place, half of the target's 5.
		Assert.Equal(2.5f, t.InverseTransformPoint(point).x, 1);
		// (7, 6) is about 49 degrees off and farther out, so it is refused; (0, -5) lies behind
		// the battery.
		Assert.False(Aim(7f, 6f, out _));
		Assert.False(Aim(0f, -5f, out _));
		Assert.False(Aim(0f, 14f, out _)); // beyond range
		// After EmulateFire the battery is not ready, so the target that succeeded first now fails
		// and the out point is zero.
		battery.EmulateFire();
		Assert.False(Aim(0f, 8f, out point));
		Assert.Equal(Vector3.zero, point);
	}

	[Fact]
	public void AHarvesterTakesWhatFitsIntoTheHoldAndRepairsWithHealth()
	{
		Sea.Boot();
		Sea.Play(DefaultAssets.startQuest);
		Profile profile = Profile.instance;
		ProfileCargo hold = profile.GetComponent<ProfileCargo>();
		GoodInfo spices = Assets.GetItem<GoodInfo>("Spices");
		// Filling the hold to two below capacity leaves room for exactly two more goods.
		hold.Add(Assets.GetItem<GoodInfo>("Rum"), hold.capacity - 2);
		// Float spawns a prefab 3.2 units along negative x from the player and returns its T
		// component.
		T Float<T>(string prefab) where T : Component
		{
			GameObject item = (GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab));
			item.transform.position = Sea.Player.transform.position + new Vector3(-3.2f, 0f, 0f);
			return item.GetComponent<T>();
		}

		Crate crate = Float<Crate>("Prefabs/Battle/CrateSpices");
		// Two spices fit. After two more frames, the crate of five must still exist with three
		// left and its collider enabled.
		World.RunUntil(() => hold.GetCount(spices) == 2);
		PlayerLoop.RunFrames(2);
		Assert.True(crate != null);
		Assert.Equal(3, crate.count); // the rest stays afloat
		Assert.True(crate.collider.enabled);

		Crate other = Float<Crate>("Prefabs/Battle/CrateSpices"); // the hold is full: left alone
		PlayerLoop.RunSeconds(1f);
		// With the hold full, the second crate keeps all five and the hold stays at two spices.
		Assert.Equal((5, 2), (other.count, hold.GetCount(spices)));

		Life life = Sea.Player.GetComponentInParent<Life>();
		// 30 damage is dealt by message and battleRes is set to 0, so the pickup's effect can be
		// measured: once it is consumed, damage must be 10 and battleRes 1.
		life.SendMessage("OnDamage", new Damage { power = 30f });
		profile.battleRes = 0;
		Health health = Float<Health>("Prefabs/Battle/Health");
		World.RunUntil(() => health == null);
		Assert.Equal((10f, 1), (life.damage, profile.battleRes));
	}

	[Fact]
	public void TheTornadoStunsTheNearestEnemyForItsTime()
	{
		Sea.Boot();
		Sea.Play(DefaultAssets.startQuest);
		SailShip enemy = Sea.Enemy.GetComponent<SailShip>();
		Sea.Use<TornadoAbility>();
		TornadoScript tornado = Object.FindObjectOfType<TornadoScript>();
		// Right after the ability, the enemy must be stunned with zero sail force.
		Assert.True(enemy.isStunned);
		Assert.Equal(Vector3.zero, enemy.sailForce);
		// 4.9 seconds and then 0.2 more bracket the end of the stun: still stunned at 4.9 with the
		// tornado within 1 unit of the enemy, and free at 5.1.
		PlayerLoop.RunSeconds(4.9f);
		Assert.True(enemy.isStunned);
		Assert.True(Vector3.Distance(tornado.transform.position, enemy.transform.position) < 1f); // it follows
		PlayerLoop.RunSeconds(0.2f);
		Assert.False(enemy.isStunned);
		// The wait ends when Unity reports the tornado destroyed.
		World.RunUntil(() => tornado == null);
	}
}
