using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The hex map scene's controller. Cells are pointy-topped hexagons whose inner radius is
/// cellRadius: a column is 2·r wide, rows are 2·r·sin60 apart and every odd row is shifted half a
/// column (r) to the right, which is the layout MapCamera's borders and view window assume. Cell
/// (0, 0) is centred on the world origin, on the ground plane y = 0.
/// A tap picks the cell under it; the player's ship then sails there cell by cell along the
/// shortest free path (MapPlayerShip). Blocked cells (asked of every IBlocker in the scene, such as
/// MapGameServer) are never entered, but a blocked cell can still be the target: the ship then
/// stops next to it and visits it from there. As the camera's view cells change, ShowCell and
/// HideCell are sent with the cell index.
/// </summary>
public class Map : MonoBehaviour
{
	public enum EventType
	{
		ShowCell = 0,
		HideCell = 1,
	}

	public const float sin60 = 0.8660254f;

	private static Map _instance;

	[SerializeField]
	private MapInfo _mapInfo;
	[SerializeField]
	private float _cellRadius = 5f;
	[SerializeField]
	private MapPlayerShip _playerShip;
	[SerializeField]
	private MapCamera _mapCamera;
	/// <summary>
	/// The map screen (UIMapMain's frame), shown once the map has started and closed with the map.
	/// </summary>
	[SerializeField]
	private UIFrameInfo _mainFrame;

	private IBlocker[] _blockers;
	private IMapBlocker[] _mapBlockers;
	/// <summary>
	/// The cells last reported shown, so that only the changes are sent.
	/// </summary>
	private HashSet<int> _viewCells = new HashSet<int>();

	public static Map instance { get { return _instance; } }
	public MapInfo mapInfo { get { return _mapInfo; } }
	public float cellRadius { get { return _cellRadius; } }
	public float rowHeight { get { return _cellRadius * 2f * sin60; } }
	public int cols { get { return _mapInfo.cols; } }
	public int rows { get { return _mapInfo.rows; } }
	public MapPlayerShip playerShip { get { return _playerShip; } }
	public MapCamera mapCamera { get { return _mapCamera; } }

	private void Awake()
	{
		this.CheckInstance(ref _instance);

		if (_playerShip == null)
		{
			_playerShip = (MapPlayerShip)FindObjectOfType(typeof(MapPlayerShip));
		}
		if (_mapCamera == null)
		{
			_mapCamera = (MapCamera)FindObjectOfType(typeof(MapCamera));
		}

		_playerShip.Init(this);

		// The camera may wake before the map, so its link to the map is made here too; it follows
		// the player's ship.
		if (_mapCamera.map == null)
		{
			_mapCamera.map = this;
		}
		if (_mapCamera.target == null)
		{
			_mapCamera.target = _playerShip.transform;
		}
	}

	private void Start()
	{
		if (_mainFrame != null)
		{
			UI.instance.Show(_mainFrame);
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
		// The map's screen leaves with the map, which shows it again when it starts.
		if (_mainFrame != null && UI.instance != null && UI.instance.IsShowed(_mainFrame))
		{
			UI.instance.Hide(UI.instance.GetCurrentFrame(_mainFrame.layer), true);
		}
	}

	private void OnEnable()
	{
		Messenger.AddListener<bool>(MapCamera.EventType.ChangePoint, OnCameraChangePoint);
		Messenger.AddListener(MapCamera.EventType.RecalculateViewSize, UpdateViewCells);
		Messenger.AddListener(MapPlayerShip.EventType.VisitCell, OnVisitCell);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener<bool>(MapCamera.EventType.ChangePoint, OnCameraChangePoint);
		Messenger.RemoveListener(MapCamera.EventType.RecalculateViewSize, UpdateViewCells);
		Messenger.RemoveListener(MapPlayerShip.EventType.VisitCell, OnVisitCell);
		_viewCells.Clear();
	}

	//////////////////////////////////////
	//            Geometry              //
	//////////////////////////////////////

	private static bool IsOddRow(int row)
	{
		return (row & 1) == 1;
	}

	/// <summary>
	/// The cell whose centre is nearest to the point, kept inside the map. Only the two rows
	/// around z can hold that centre.
	/// </summary>
	public void WorldToMapCell(float x, float z, out int col, out int row)
	{
		float width = _cellRadius * 2f;
		int firstRow = Mathf.FloorToInt(z / rowHeight);
		float bestSqrDistance = float.MaxValue;
		col = 0;
		row = 0;
		for (int r = firstRow; r <= firstRow + 1; r++)
		{
			float offset = IsOddRow(r) ? _cellRadius : 0f;
			int c = Mathf.RoundToInt((x - offset) / width);
			float dx = x - (c * width + offset);
			float dz = z - r * rowHeight;
			float sqrDistance = dx * dx + dz * dz;
			if (sqrDistance < bestSqrDistance)
			{
				bestSqrDistance = sqrDistance;
				col = c;
				row = r;
			}
		}
		col = Mathf.Clamp(col, 0, cols - 1);
		row = Mathf.Clamp(row, 0, rows - 1);
	}

	public Vector3 CellPosition(int index)
	{
		int col, row;
		_mapInfo.ToCoord(index, out col, out row);
		return CellPosition(col, row);
	}

	public Vector3 CellPosition(int col, int row)
	{
		float x = col * _cellRadius * 2f + (IsOddRow(row) ? _cellRadius : 0f);
		return new Vector3(x, 0f, row * rowHeight);
	}

	/// <summary>
	/// Number of steps between two cells, through cube coordinates of the odd-row offset layout.
	/// </summary>
	public int Distance(int index1, int index2)
	{
		int col1, row1, col2, row2;
		_mapInfo.ToCoord(index1, out col1, out row1);
		_mapInfo.ToCoord(index2, out col2, out row2);
		int x1 = col1 - (row1 - (row1 & 1)) / 2;
		int x2 = col2 - (row2 - (row2 & 1)) / 2;
		int dx = x1 - x2;
		int dz = row1 - row2;
		int dy = -dx - dz;
		return Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy), Mathf.Abs(dz));
	}

	/// <summary>
	/// The up to six cells next to index that lie on the map.
	/// </summary>
	public IEnumerable<int> GetNeighbours(int index)
	{
		int col, row;
		_mapInfo.ToCoord(index, out col, out row);
		// On odd rows the diagonal neighbours are the cell above/below and the one to its right;
		// on even rows, the one to its left.
		int diagonal = IsOddRow(row) ? 1 : -1;
		int[] dcols = { 1, -1, 0, diagonal, 0, diagonal };
		int[] drows = { 0, 0, -1, -1, 1, 1 };
		for (int i = 0; i < dcols.Length; i++)
		{
			int c = col + dcols[i];
			int r = row + drows[i];
			if (c >= 0 && c < cols && r >= 0 && r < rows)
			{
				yield return _mapInfo.ToIndex(c, r);
			}
		}
	}

	//////////////////////////////////////
	//            Blocking              //
	//////////////////////////////////////

	private void FindBlockers()
	{
		if (_blockers != null)
		{
			return;
		}
		List<IBlocker> blockers = new List<IBlocker>();
		List<IMapBlocker> mapBlockers = new List<IMapBlocker>();
		foreach (Object obj in FindObjectsOfType(typeof(MonoBehaviour)))
		{
			if (obj is IBlocker)
			{
				blockers.Add((IBlocker)obj);
			}
			if (obj is IMapBlocker)
			{
				mapBlockers.Add((IMapBlocker)obj);
			}
		}
		_blockers = blockers.ToArray();
		_mapBlockers = mapBlockers.ToArray();
	}

	/// <summary>
	/// True when any blocker in the scene keeps the ship out of the cell.
	/// </summary>
	public bool GetBlock(int index)
	{
		FindBlockers();
		foreach (IBlocker blocker in _blockers)
		{
			if (blocker.GetBlock(index))
			{
				return true;
			}
		}
		return false;
	}

	private bool CanSetTarget(int index)
	{
		FindBlockers();
		foreach (IMapBlocker blocker in _mapBlockers)
		{
			if (!blocker.CanSetTarget(index))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Shortest path by steps (breadth first), without the start cell and ending at the target;
	/// null when the target can't be reached. Blocked cells are passed around, but the target
	/// itself may be blocked.
	/// </summary>
	public List<int> FindPath(int from, int to)
	{
		Dictionary<int, int> cameFrom = new Dictionary<int, int>();
		Queue<int> queue = new Queue<int>();
		cameFrom[from] = from;
		queue.Enqueue(from);
		while (queue.Count > 0)
		{
			int index = queue.Dequeue();
			if (index == to)
			{
				List<int> path = new List<int>();
				for (int i = to; i != from; i = cameFrom[i])
				{
					path.Add(i);
				}
				path.Reverse();
				return path;
			}
			foreach (int next in GetNeighbours(index))
			{
				if (cameFrom.ContainsKey(next))
				{
					continue;
				}
				if (next != to && GetBlock(next))
				{
					continue;
				}
				cameFrom[next] = index;
				queue.Enqueue(next);
			}
		}
		return null;
	}

	//////////////////////////////////////
	//            Player                //
	//////////////////////////////////////

	/// <summary>
	/// mouseInput is true in the editor: there a tap is the mouse. On a device a tap made with
	/// more than one finger is a pinch, not an order. With no travel or no battle resource left the
	/// resources-ended screen is shown instead.
	/// </summary>
	public bool CanPlayerMove(bool mouseInput)
	{
		if (!mouseInput && Input.touchCount > 1)
		{
			return false;
		}
		Profile profile = Profile.instance;
		if (profile.travelRes <= 0 || profile.battleRes <= 0)
		{
			UIGame.instance.ShowMapGameResourcesEnded();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Makes the cell under the pointer the ship's target. Tapping the ship's own cell visits it
	/// again.
	/// </summary>
	public void UpdatePressedCell()
	{
		int index;
		if (!GetPressedCell(out index))
		{
			return;
		}
		if (!CanSetTarget(index))
		{
			return;
		}
		if (index == _playerShip.mapIndex)
		{
			_playerShip.Visit();
			return;
		}
		List<int> path = FindPath(_playerShip.mapIndex, index);
		if (path == null)
		{
			Debug.Log("No way to cell " + index);
			return;
		}
		_playerShip.MoveTo(index, path);
	}

	/// <summary>
	/// Casts the pointer's ray from the map camera onto the sea plane.
	/// </summary>
	private bool GetPressedCell(out int index)
	{
		index = -1;
		Camera cam = _mapCamera.camera;
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		Plane plane = new Plane(Vector3.up, Vector3.zero);
		float enter;
		if (!plane.Raycast(ray, out enter))
		{
			return false;
		}
		Vector3 point = ray.GetPoint(enter);
		int col, row;
		WorldToMapCell(point.x, point.z, out col, out row);
		index = _mapInfo.ToIndex(col, row);
		return true;
	}

	/// <summary>
	/// Runs when the ship ends its way. Only a ship standing on its target visits the cell: a port
	/// is entered, a cell with active quests shows them.
	/// </summary>
	private void OnVisitCell()
	{
		if (_playerShip.mapIndex != _playerShip.targetIndex)
		{
			return;
		}
		CellInfo cell = _mapInfo.GetCellInfo(_playerShip.mapIndex);
		if (cell == null)
		{
			return;
		}
		PortCellInfo port = cell as PortCellInfo;
		if (port != null)
		{
			EnterPort(port);
		}
		else if (QuestInfo.GetActiveQuests(cell, false).Any())
		{
			UIGame.instance.ShowMapObject(cell, true);
		}
	}

	private void EnterPort(PortCellInfo port)
	{
		_mapInfo.lastVisitedPort = port;
		ScenesGame.instance.LoadPort(port, null);
	}

	/// <summary>
	/// The port entered last; before any, the port nearest to the ship.
	/// </summary>
	public PortCellInfo GetLastVisitedPort()
	{
		PortCellInfo port = _mapInfo.lastVisitedPort;
		if (port != null)
		{
			return port;
		}
		int shipIndex = _playerShip.mapIndex;
		PortCellInfo nearest = null;
		int nearestDistance = int.MaxValue;
		foreach (CellInfo cell in _mapInfo.cellInfoList)
		{
			PortCellInfo p = cell as PortCellInfo;
			if (p == null)
			{
				continue;
			}
			int distance = Distance(shipIndex, _mapInfo.ToIndex(p.col, p.row));
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = p;
			}
		}
		return nearest;
	}

	/// <summary>
	/// Puts the ship straight on the port's cell, without spending travel, and enters the port.
	/// </summary>
	public void BackToPort(PortCellInfo port)
	{
		_playerShip.PlaceAt(_mapInfo.ToIndex(port.col, port.row));
		EnterPort(port);
	}

	//////////////////////////////////////
	//            View cells            //
	//////////////////////////////////////

	private void OnCameraChangePoint(bool onStart)
	{
		UpdateViewCells();
	}

	/// <summary>
	/// Hides the cells that left the camera's view, then shows the ones that came in.
	/// </summary>
	private void UpdateViewCells()
	{
		List<int> cells = _mapCamera.GetViewCells().ToList();
		HashSet<int> newCells = new HashSet<int>(cells);

		foreach (int index in _viewCells.ToArray())
		{
			if (!newCells.Contains(index))
			{
				_viewCells.Remove(index);
				Messenger.Invoke(EventType.HideCell, index);
			}
		}
		foreach (int index in cells)
		{
			if (_viewCells.Add(index))
			{
				Messenger.Invoke(EventType.ShowCell, index);
			}
		}
	}
}
