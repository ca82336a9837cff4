// MapCamera: following the ship, borders, the view cells and the cell events the map world draws from.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapCameraTests
{
	[Fact]
	public void FollowsTheShipSmoothlyAndKeepsInsideTheBorders()
	{
		Map map = MapTestWorld.Boot();
		MapCamera cam = map.mapCamera;
		// At boot the camera must sit exactly at its desired position, which is the ship's
		// position plus deltaPosition.
		Assert.Equal(cam.GetDesiredPosition(), cam.transform.position);
		Assert.Equal(map.playerShip.transform.position + cam.deltaPosition, cam.transform.position);

		MapTestWorld.Tap(map, 8, 4);
		// Waiting until the ship passes x 55 samples the camera mid-voyage, when it must trail its
		// desired x by between 0.5 and 10 units.
		World.RunUntil(() => map.playerShip.transform.position.x > 55f);
		float lag = cam.GetDesiredPosition().x - cam.transform.position.x;
		Assert.InRange(lag, 0.5f, 10f);
		World.RunUntil(() => !map.playerShip.isMoving);
		// Five more seconds after the ship stops let the camera settle. It must then be at x 80 to
		// two places and report cell (8, 4).
		PlayerLoop.RunSeconds(5);
		Assert.Equal(80f, cam.transform.position.x, 2);
		Assert.Equal(new[] { 8, 4 }, new[] { cam.col, cam.row });

		// From a saved place in the top left corner the camera stops at the borders.
		map = MapTestWorld.Boot(0, 11);
		cam = map.mapCamera;
		Vector3 ship = map.playerShip.transform.position;
		// In the corner, the camera is clamped to min.x and max.z. It therefore lies right of and
		// below where ship plus deltaPosition would put it.
		Assert.Equal(cam.min.x, cam.transform.position.x, 3);
		Assert.Equal(cam.max.z, cam.transform.position.z, 3);
		Assert.True(cam.transform.position.x > ship.x + cam.deltaPosition.x);
		Assert.True(cam.transform.position.z < ship.z + cam.deltaPosition.z);
	}

	[Fact]
	public void ViewCellsSurroundTheCellAndStayOnTheMap()
	{
		Map map = MapTestWorld.Boot();
		MapCamera cam = map.mapCamera;
		MapInfo info = map.mapInfo;
		List<int> cells = cam.GetViewCells().ToList();
		// No cell may appear twice.
		Assert.Equal(cells.Count, cells.Distinct().Count());
		Assert.Contains(info.ToIndex(5, 4), cells);
		Assert.All(map.GetNeighbours(info.ToIndex(5, 4)), n => Assert.Contains(n, cells));
		// Rows are found as index / cols, which reads indices as row-major. With the ship on row
		// 4, the rows must span from 4 - minViewZ to 4 + maxViewZ.
		var rows = cells.GroupBy(i => i / info.cols).ToDictionary(g => g.Key, g => g.Count());
		Assert.Equal(Enumerable.Range(4 - cam.minViewZ, cam.minViewZ + cam.maxViewZ + 1), rows.Keys.OrderBy(r => r));
		Assert.True(rows[4 + cam.maxViewZ] > rows[4 - cam.minViewZ], "the far edge sees wider than the near one");

		// From (15, 0), every cell must be a valid index, and every column must lie between 15 -
		// maxViewX and 15.
		map = MapTestWorld.Boot(15, 0);
		cells = map.mapCamera.GetViewCells().ToList();
		Assert.Contains(map.mapInfo.ToIndex(15, 0), cells);
		Assert.All(cells, i => Assert.InRange(i, 0, info.cols * info.rows - 1));
		Assert.All(cells, i => Assert.InRange(i % info.cols, 15 - map.mapCamera.maxViewX, 15));
	}

	[Fact]
	public void CellsEnteringAndLeavingTheViewAreShownAndHidden()
	{
		Map map = MapTestWorld.Boot(2, 8);
		MapInfo info = map.mapInfo;
		int island = info.ToIndex(8, 5);
		var shown = new HashSet<int>();
		// show and hide fail the test on a repeated show or on a hide of a cell not shown, so the
		// events must carry only changes.
		System.Action<int> show = i => Assert.True(shown.Add(i)), hide = i => Assert.True(shown.Remove(i));
		Messenger.AddListener(Map.EventType.ShowCell, show);
		Messenger.AddListener(Map.EventType.HideCell, hide);
		try
		{
			// Only the changes come now: the island comes into view, cells behind leave it.
			var before = new HashSet<int>(map.mapCamera.GetViewCells());
			Assert.DoesNotContain(island, before);
			Assert.Empty(Object.FindObjectOfType<MapWorld>().transform.Cast<Transform>());
			// Cells in view before listening were already shown, so the set is seeded with them.
			shown.UnionWith(before);
			MapTestWorld.Tap(map, 5, 7);
			World.RunUntil(() => !map.playerShip.isMoving);
			PlayerLoop.RunSeconds(5);
			// After sailing to (5, 7) and settling, the shown set must equal the view exactly.
			Assert.Equal(new HashSet<int>(map.mapCamera.GetViewCells()), shown);
			Assert.Contains(island, shown);
			Transform item = Object.FindObjectOfType<MapWorld>().transform.Cast<Transform>().Single();
			// The island's single MapWorld child sits one unit above its cell, turned 90 degrees
			// about y.
			Assert.Equal(map.CellPosition(island) + Vector3.up, item.position);
			Assert.Equal(90f, item.eulerAngles.y, 3);

			MapTestWorld.Tap(map, 3, 8);
			World.RunUntil(() => !map.playerShip.isMoving);
			PlayerLoop.RunSeconds(5);
			// Sailing back to (3, 8) must hide the island cell and remove its object.
			Assert.DoesNotContain(island, shown);
			Assert.Empty(Object.FindObjectOfType<MapWorld>().transform.Cast<Transform>());
		}
		finally
		{
			// Removing both listeners in finally keeps them off Messenger even when an assertion
			// fails.
			Messenger.RemoveListener(Map.EventType.ShowCell, show);
			Messenger.RemoveListener(Map.EventType.HideCell, hide);
		}
	}
}
