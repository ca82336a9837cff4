using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's ship on the hex map. It sails cell by cell along the path Map gives it. Each step
/// costs Profile.travelResPerStep of travel resource and one profile step, paid as the ship leaves
/// its cell; from then on the next cell is its cell (mapIndex), the position is saved in MapInfo and
/// ChangePoint is sent, while the hull glides over. With no travel resource left the ship stops
/// and the resources-ended screen is shown. At the end of the way VisitCell is sent; a blocked
/// target (a rival's cell, say) is never entered, so the way ends next to it.
/// </summary>
public class MapPlayerShip : MonoBehaviour
{
	public enum EventType
	{
		VisitCell = 0,
		ChangePoint = 1,
	}

	/// <summary>
	/// World units per second.
	/// </summary>
	[SerializeField]
	private float _speed = 10f;

	private Map _map;
	private Transform _transform;
	private int _mapIndex = -1;
	private int _targetIndex = -1;
	private List<int> _path = new List<int>();
	private bool _isMoving;
	private int _angle;

	public int mapIndex { get { return _mapIndex; } }
	public int targetIndex { get { return _targetIndex; } }

	public int mapCol
	{
		get
		{
			int col, row;
			_map.mapInfo.ToCoord(_mapIndex, out col, out row);
			return col;
		}
	}

	public int mapRow
	{
		get
		{
			int col, row;
			_map.mapInfo.ToCoord(_mapIndex, out col, out row);
			return row;
		}
	}

	/// <summary>
	/// The cells still ahead, the target last.
	/// </summary>
	public IEnumerable<int> path { get { return _path; } }

	public bool isMoving { get { return _isMoving; } }

	/// <summary>
	/// Called by Map when it wakes: puts the ship on its saved cell and heading.
	/// </summary>
	public void Init(Map map)
	{
		_map = map;
		_transform = transform;
		MapInfo mapInfo = map.mapInfo;
		_mapIndex = mapInfo.GetPlayerIndex();
		_targetIndex = _mapIndex;
		_angle = mapInfo.playerAngle;
		_transform.position = map.CellPosition(_mapIndex);
		_transform.rotation = Quaternion.Euler(0f, _angle, 0f);
	}

	/// <summary>
	/// Puts the ship straight on a cell, with no travel cost.
	/// </summary>
	public void PlaceAt(int index)
	{
		StopMoving();
		StopAllCoroutines();
		_targetIndex = index;
		SetCell(index);
		_transform.position = _map.CellPosition(index);
	}

	public void MoveTo(int target, List<int> path)
	{
		StopAllCoroutines();
		_targetIndex = target;
		_path = path;
		_isMoving = true;
		StartCoroutine(CoMove());
	}

	/// <summary>
	/// Drops the rest of the way; the hull still finishes gliding onto its current cell.
	/// </summary>
	public void StopMoving()
	{
		if (!_isMoving)
		{
			return;
		}
		StopAllCoroutines();
		_isMoving = false;
		_path.Clear();
		_targetIndex = _mapIndex;
		StartCoroutine(CoGlide(_map.CellPosition(_mapIndex)));
	}

	/// <summary>
	/// Visits the cell the ship stands on (Map opens a port or its quests).
	/// </summary>
	public void Visit()
	{
		_targetIndex = _mapIndex;
		Messenger.Invoke(EventType.VisitCell);
	}

	private IEnumerator CoMove()
	{
		Profile profile = Profile.instance;
		while (_path.Count > 0)
		{
			int next = _path[0];
			if (_map.GetBlock(next))
			{
				// A blocked target is visited from here; a cell blocked on the way ends the way.
				bool visit = next == _targetIndex;
				_isMoving = false;
				_path.Clear();
				if (visit)
				{
					Messenger.Invoke(EventType.VisitCell);
				}
				else
				{
					_targetIndex = _mapIndex;
				}
				yield break;
			}
			if (profile.travelRes <= 0)
			{
				_isMoving = false;
				_path.Clear();
				_targetIndex = _mapIndex;
				UIGame.instance.ShowMapGameResourcesEnded();
				yield break;
			}
			profile.travelRes = Mathf.Max(0, profile.travelRes - profile.travelResPerStep);
			profile.steps += 1;

			_path.RemoveAt(0);
			Vector3 from = _map.CellPosition(_mapIndex);
			Vector3 to = _map.CellPosition(next);
			_angle = Mathf.RoundToInt(Mathf.Repeat(Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg, 360f));
			_transform.rotation = Quaternion.Euler(0f, _angle, 0f);
			SetCell(next);

			yield return StartCoroutine(CoGlide(to));
		}
		_isMoving = false;
		Messenger.Invoke(EventType.VisitCell);
	}

	private IEnumerator CoGlide(Vector3 position)
	{
		while (_transform.position != position)
		{
			_transform.position = Vector3.MoveTowards(_transform.position, position, _speed * Time.deltaTime);
			yield return null;
		}
	}

	private void SetCell(int index)
	{
		_mapIndex = index;
		int col, row;
		_map.mapInfo.ToCoord(index, out col, out row);
		_map.mapInfo.SetPlayerCoord(col, row, _angle);
		Messenger.Invoke(EventType.ChangePoint);
	}
}
