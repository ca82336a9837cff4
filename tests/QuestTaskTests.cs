/*
 * Tests of task trees built from Step children, whose flags the tests set by hand, under a
 * GameTaskNode that runs them in parallel or one after another. A port-supply task prefab is also
 * checked for the resources it sets on a port. The node's state changes only after
 * PlayerLoop.RunFrame, so each flag change is followed by a frame before the asserts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTaskTests
{
	/// <summary>
	/// Step's flags are public fields, so a test moves a step between running, completed and failed
	/// directly.
	/// </summary>
	class Step : GameTask
	{
		public bool started, done, failed, finished;
		public override void StartTask() => started = true;
		public override bool IsCompleted() => done;
		public override bool IsFailed() => failed;
		public override void FinishTask() => finished = true;
	}

	/// <summary>A node over steps named "2" then "1": runs go by sorted name.</summary>
	static (GameTaskNode, Step, Step) Node(bool parallel)
	{
		GameTaskNode node = new GameObject("Node").AddComponent<GameTaskNode>();
		node.parallel = parallel;
		node.finishTasksIfFailed = true;
		Step[] steps = new[] { "2", "1" }.Select(n => new GameObject(n).AddComponent<Step>()).ToArray();
		foreach (Step s in steps) s.transform.parent = node.transform;
		// steps[1] is the step named 1 and is returned first, so callers receive the children in
		// run order.
		return (node, steps[1], steps[0]);
	}

	[Fact]
	public void ABattlesTaskListSetsThePortsSupplies()
	{
		World.Boot();
		PortCellInfo port = Assets.GetItem<PortCellInfo>("PortRed"); // holds 30 of each
		Assets.GetSingleton<MapInfo>().SetPlayerCoord(port.col, port.row, 0);
		ScenesGame.instance.LoadPort(port, null);
		World.RunUntil(() => Scenes.instance.state == Scenes.SceneState.Ready && Scenes.instance.currentScene.name == "Port");
		Assert.Same(port, Port.instance.portCellInfo); // the port scene's controller, on the player's cell
		bool won = false;
		Action onWin = () => won = true;
		Messenger.AddListener(SailQuestTasks.EventType.CompleteAllTasks, onWin);
		try
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tasks/PortSupply"));
			World.RunUntil(() => won);
		}
		finally { Messenger.RemoveListener(SailQuestTasks.EventType.CompleteAllTasks, onWin); }
		// From 30 of each, the prefab's tasks leave 15 battle and 6 travel resource.
		Assert.Equal((15, 6), (port.battleResValue.count, port.travelResValue.count));
	}

	[Fact]
	public void AParallelNodeWaitsForAllAndReportsOnlyTheLatestFailure()
	{
		World.Boot();
		(GameTaskNode node, Step a, Step b) = Node(true);
		node.StartTask();
		Assert.True(a.started && b.started);
		a.done = true;
		b.failed = true;
		// One failed child makes the parallel node failed, but the completed child is not finished
		// yet.
		PlayerLoop.RunFrame();
		Assert.True(node.IsFailed());
		Assert.False(node.IsCompleted() || a.finished);
		// Clearing the failure and completing the second child completes the node and finishes
		// both children.
		b.failed = false;
		b.done = true;
		PlayerLoop.RunFrame();
		Assert.False(node.IsFailed());
		Assert.True(node.IsCompleted() && a.finished && b.finished);
	}

	[Fact]
	public void AListNodeRunsOneAfterAnotherAndFinishesAllWhenStoppedAfterAFailure()
	{
		World.Boot();
		(GameTaskNode node, Step first, Step second) = Node(false);
		node.StartTask();
		Assert.True(first.started);
		Assert.False(second.started);
		first.failed = true;
		PlayerLoop.RunFrame();
		Assert.True(node.IsFailed()); // a failure does not stop the list
		// Once the failed first step is also done, the list finishes it, starts the second step,
		// and no longer counts the failure.
		first.done = true;
		PlayerLoop.RunFrame();
		Assert.True(first.finished && second.started);
		Assert.False(node.IsFailed() || node.IsCompleted());
		second.failed = true;
		PlayerLoop.RunFrame();
		node.FinishTask(); // stopped with a failure seen: every child is finished
		Assert.True(second.finished);
		Assert.False(node.IsCompleted());
	}
}
