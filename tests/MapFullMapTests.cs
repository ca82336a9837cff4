// UIFullMap: markers placed by column and row, zoom, drag and the line to the active quest's cell.
using System.Linq;
using UnityEngine;
using Xunit;

public class MapFullMapTests
{
	static GameObject OpenFullMap()
	{
		GameObject frame = MapTestWorld.Open("MapFullMap");
		// Three frames run after opening, before any position is read.
		PlayerLoop.RunFrames(3);
		return frame;
	}

	static Transform Cells(GameObject frame) { return frame.transform.Find("Clip/Cells"); }

	static Transform Marker(GameObject frame, string title)
	{
		// A marker is found by its label text. Children without a UILabel are skipped, and Single
		// fails on no match or on two matches.
		return Cells(frame).Cast<Transform>().Single(t => t.GetComponentInChildren<UILabel>() != null && t.GetComponentInChildren<UILabel>().text == title);
	}

	[Fact]
	public void MarkersSitAtTheirCellsAndFollowTheZoom()
	{
		MapTestWorld.Boot();
		GameObject frame = OpenFullMap();
		// 3000 × 0.5 wide over 16 columns and 12 rows: a column is 93.75, a row 125.
		Transform cells = Cells(frame);
		// 93.75 × 5 and 125 × 4 put the ship at (468.75, 500).
		Assert.Equal(new Vector3(93.75f * 5, 125f * 4, 0), cells.GetChild(0).localPosition); // the ship
		Assert.Equal(new Vector3(93.75f * 3, 125f * 3, 0), Marker(frame, "Red Port").localPosition);
		Assert.Equal(new Vector3(93.75f * 12, 125f * 9, 0), Marker(frame, "Blue Port").localPosition);
		Assert.Equal(new Vector3(93.75f * 8, 125f * 5, 0), Marker(frame, "Island").localPosition);
		Assert.Equal(6, cells.childCount); // ship, quest marker, two ports, the island and the fork; not the wreck

		frame.SendMessage("ZoomIn");
		// After one ZoomIn the positions use 1650 for both width and height. Red Port's column 3
		// is 3 × 103.125 and its row 3 is 3 × 137.5, and markers scale to 0.55.
		Assert.Equal(new Vector3(1650f / 16 * 3, 1650f / 12 * 3, 0), Marker(frame, "Red Port").localPosition);
		Assert.Equal(new Vector3(0.55f, 0.55f, 1), Marker(frame, "Red Port").localScale);
		Assert.Equal(new Vector3(1650f / 16 * 5, 1650f / 12 * 4, 0), cells.GetChild(0).localPosition);
	}

	[Fact]
	public void ZoomStopsAtTheScreenWidthAndDragStopsAtTheEdges()
	{
		MapTestWorld.Boot();
		GameObject frame = OpenFullMap();
		Transform texture = frame.transform.Find("Clip/Texture");
		frame.SendMessage("ZoomOut"); // 1350 would be narrower than the screen, 1280 / 720 × 768 = 1365 UI units wide
		Assert.Equal(1500f, texture.localScale.x, 2);
		for (int i = 0; i < 10; i++) frame.SendMessage("ZoomIn");
		// Repeated ZoomIns stop at a width of 3000.
		Assert.Equal(3000f, texture.localScale.x, 2);

		UIPanel clip = frame.GetComponentInChildren<UIPanel>();
		// The second drag of 0.1 is measured from the first. It must move the clip x by 300, a
		// tenth of the 3000 width, while the panel's local x stays the negative of the clip x.
		frame.SendMessage("OnMapDrag", new Vector2(0.1f, 0f));
		float x = clip.clipRange.x;
		frame.SendMessage("OnMapDrag", new Vector2(0.1f, 0f));
		Assert.Equal(x + 300f, clip.clipRange.x, 2);
		Assert.Equal(-clip.clipRange.x, clip.transform.localPosition.x, 2);
		// A large drag is clamped on both axes.
		frame.SendMessage("OnMapDrag", new Vector2(5f, -5f));
		Assert.Equal(3000f - 640f, clip.clipRange.x, 2);
		Assert.Equal(360f, clip.clipRange.y, 2);
	}

	[Fact]
	public void LineRunsFromTheShipToTheActiveQuestCell()
	{
		MapTestWorld.Boot();
		QuestInfo quest = Assets.GetItem<QuestInfo>("IslandQuest");
		Storyline.instance.activeQuest = quest;
		GameObject frame = OpenFullMap();
		Transform ship = Cells(frame).GetChild(0), marker = Cells(frame).GetChild(1), line = frame.transform.Find("Clip/Line");
		// With IslandQuest active, child 1 is the quest marker, at the island's column 8 and row
		// 5.
		Assert.True(marker.gameObject.activeSelf);
		Assert.Equal(new Vector3(93.75f * 8, 125f * 5, 0), marker.localPosition);
		Assert.True(line.gameObject.activeSelf);
		Assert.Equal(ship.position, line.position);
		Vector3 v = marker.position - ship.position;
		// The line starts at the ship and is turned toward the marker: its z angle is atan2 of the
		// world offset, in degrees.
		Assert.Equal(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg, line.eulerAngles.z, 2);
		// The UI root is 768 high, as the line's length reckons.
		Assert.Equal((marker.localPosition - ship.localPosition).magnitude, line.localScale.x, 1);

		// Without an active quest the marker goes, and the line with it.
		Storyline.instance.activeQuest = null;
		// Reopening the map reads the cleared quest, so both the marker and the line must be
		// inactive.
		frame = OpenFullMap();
		Assert.False(Cells(frame).GetChild(1).gameObject.activeSelf);
		Assert.False(frame.transform.Find("Clip/Line").gameObject.activeSelf);
	}

	[Fact]
	public void LineFollowsTheShipSailingWhileTheMapIsShown()
	{
		Map map = MapTestWorld.Boot();
		Storyline.instance.activeQuest = Assets.GetItem<QuestInfo>("IslandQuest");
		MapTestWorld.Tap(map, 8, 4);
		// The tap comes before the map opens, so the ship sails while the map is shown. Its marker
		// must end at column 8, row 4, with the line still starting there.
		GameObject frame = OpenFullMap();
		World.RunUntil(() => !map.playerShip.isMoving);
		Transform ship = Cells(frame).GetChild(0), line = frame.transform.Find("Clip/Line");
		Assert.Equal(new Vector3(93.75f * 8, 125f * 4, 0), ship.localPosition);
		Assert.Equal(ship.position, line.position);
	}
}
