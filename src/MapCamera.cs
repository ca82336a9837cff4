/*
 * Keeps the camera at a fixed offset from its target, either snapped or eased by a SmoothFollower,
 * and can clamp it to borders derived from the map size. It projects the view from the field of
 * view and far clip plane onto the ground plane and turns that trapezoid into cell counts around
 * the current column and row, which GetViewCells walks. A coroutine tracks the cell under the
 * camera and raises ChangePoint when it changes, while a view recalculation raises
 * RecalculateViewSize. UpdateView positions the camera, sizes the view and computes the borders,
 * in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class MapCamera : MonoBehaviour
{
	public enum EventType
	{
		RecalculateViewSize,
		ChangePoint
	}

	public Map map;
	/// <summary>
	/// Cell under the camera, written by UpdateCoord and CoUpdateCoord; GetViewCells centres its
	/// window on it.
	/// </summary>
	public int col;
	public int row;
	public Transform target;
	public bool followRotate = false;

	[SerializeField]
	private float _smoothingTime = 0.5f;
	
	[SerializeField]
	private Vector3 _deltaPosition;
	public Vector3 deltaPosition
	{
		get
		{
			return _deltaPosition;
		}
	}
	
	[SerializeField]
	private Vector3 _deltaRotation;
	public Vector3 deltaRotation
	{
		get
		{
			return _deltaRotation;
		}
	}

	/// <summary>
	/// Clamp bounds, applied only when checkBorders is set; the ±10000 defaults stay until
	/// SetCameraBorders replaces them.
	/// </summary>
	public Vector3 max = Vector3.one * 10000;
	public Vector3 min = Vector3.one * -10000;

	[SerializeField]
	[HideInInspector]
	private Transform _transform;
	private bool _isFirstFrame;
	private SmoothFollower _follower = null;

	public bool checkBorders = false;
	/// <summary>
	/// Filled by CalcViewDataTrapezoid: the Z pair counts rows toward the near and far edge of the
	/// view, the X pair half widths in cells at the near and far edge, each rounded and then
	/// increased by one.
	/// </summary>
	private int _minViewCellZ;
	private int _maxViewCellZ;
	private int _minViewCellX;
	private int _maxViewCellX;

	public int minViewZ
	{
		get
		{
			return _minViewCellZ;
		}
	}

	public int maxViewZ
	{
		get
		{
			return _maxViewCellZ;
		}
	}

	public int minViewX
	{
		get
		{
			return _minViewCellX;
		}
	}

	public int maxViewX
	{
		get
		{
			return _maxViewCellX;
		}
	}

	private void Awake()
	{
		_transform = transform;
		// The component also runs in edit mode, but the Map.instance fallback applies only in play
		// mode.
		if (Application.isPlaying)
		{
			if (map == null)
			{
				map = Map.instance;
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		_transform = transform;
		if (Application.isPlaying)
		{
			if (target != null)
			{
				UpdateView(true);
			}
			
			// The follower is created after UpdateView, so that first positioning skips the
			// follower reset in SetPosition.
			_follower = new SmoothFollower(_smoothingTime);
			_isFirstFrame = true;

			StartCoroutine(CoUpdateCoord());
		}
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		// first time set immediation position for avoid smoothing
		if (_isFirstFrame)
		{
			_isFirstFrame = false;
			SetPosition();
		}
		// In edit mode Start creates no follower, so the camera snaps there.
		else if (_smoothingTime > 0 && _follower != null)
		{
			SetSmoothPosition();
		}
		else
		{
			SetPosition();
		}
	}

	bool UpdateCoord(bool onStart = false)
	{
		Vector3 position = transform.position;
		int newCol, newRow;
		// Only z is shifted back by the camera offset before the lookup; for example, a camera at
		// z 50 with a delta z of -20 looks up cell z 70.
		map.WorldToMapCell(position.x, CamZToCell(position.z), out newCol,  out newRow);
		if (newCol == col && newRow == row)
		{
			return false;
		}
		col = newCol;
		row = newRow;
		Messenger.Invoke(MapCamera.EventType.ChangePoint, onStart);
		return true;
	}

	IEnumerator CoUpdateCoord()
	{
		// Polls every frame but rechecks the cell only once the camera is a quarter cell radius
		// from where the cell last changed; oldPosition is not advanced while the cell stays the
		// same, so past that distance the check repeats each frame.
		float radius = map.cellRadius/4.0f;
		Transform trans = transform;
		Vector3 nowPosition = trans.position;
		Vector3 oldPosition = nowPosition;
		// The first cell is written directly and ChangePoint fires even if it matches the previous
		// col and row.
		map.WorldToMapCell(nowPosition.x, CamZToCell(nowPosition.z), out col, out row);
		Messenger.Invoke(MapCamera.EventType.ChangePoint, false);
	    while (true)
	    { 
			yield return null;

			nowPosition = trans.position;
			if (Vector3.Distance(nowPosition, oldPosition) >= radius)
			{
				if (UpdateCoord())
				{
					oldPosition = nowPosition;
				}
			}
	    }
	}

	private float CamZToCell(float camZ)
	{
		return camZ - _deltaPosition.z;
	}
	private float CellZToCam(float cellZ)
	{
		return cellZ + _deltaPosition.z;
	}
	
	void SetCameraBorders()
	{
		float cellRadius = map.cellRadius;
		int mapCols = map.mapInfo.cols;
		int mapRows = map.mapInfo.rows;
		float rowHeight = map.rowHeight;
		// Map extent in world units: 2r per column plus r for the row offset, and 2r·sin60 per
		// row; with 20 columns and r = 5 the width is 205.
		Vector3 mapSize = new Vector3(mapCols * cellRadius * 2 + cellRadius, 1, mapRows * cellRadius * 2 * Map.sin60);

		float minX = _minViewCellX * cellRadius - cellRadius*2;
		float maxX = mapSize.x - _minViewCellX * cellRadius - cellRadius*2;
		float minZ = _minViewCellZ * rowHeight - cellRadius*3;
		float maxZ = mapSize.z - _maxViewCellZ * rowHeight;

		// The z bounds are computed in cell space and shifted by the camera offset; y gets a wide
		// ±1000 range.
		min = new Vector3(minX, -1000, CellZToCam(minZ));
		max = new Vector3(maxX, 1000, CellZToCam(maxZ));
	}
	
	
	void CalcViewDataTrapezoid()
	{
		Camera camera = base.camera;
		
		float ratio = camera.pixelWidth / camera.pixelHeight;
		float verticalAngle = camera.fieldOfView;
		float cameraDistance = camera.farClipPlane;
		
		// hyp = d/cos(a/2), so horz = sqrt(hyp² − d²) = d·tan(a/2), the half height of the view at
		// far-plane distance; with a 60° field of view and d = 100, horz ≈ 57.7. The horizontal
		// half angle is the vertical one times the aspect ratio.
		float hyp = CalcHypotenuseByCos(cameraDistance, verticalAngle * 0.5f);
		float horHyp = CalcHypotenuseByCos(cameraDistance, verticalAngle * 0.5f * ratio);
		
		float horz = Mathf.Sqrt(hyp * hyp - cameraDistance * cameraDistance);
		float horzHor = Mathf.Sqrt(horHyp * horHyp - cameraDistance * cameraDistance);
		
		// The four corners and the centre of that far rectangle are projected onto the ground
		// plane, giving the view trapezoid.
		Vector3 leftFarPoint = CalcPlanePoint(-horzHor, horz);
		Vector3 rightFarPoint = CalcPlanePoint(horzHor, horz);
		Vector3 rightNearPoint = CalcPlanePoint(horzHor, -horz);
		Vector3 leftNearPoint = CalcPlanePoint(-horzHor, -horz);
		Vector3 center = CalcPlanePoint(0, 0);
		
		float topW = Vector3.Distance(leftFarPoint, rightFarPoint);
		float bottomW = Vector3.Distance(leftNearPoint, rightNearPoint);
		float topZ = Mathf.Abs(center.z - leftFarPoint.z);
		float bottomZ = Mathf.Abs(center.z - leftNearPoint.z);

		float cellRadius = map.cellRadius;
		
		// Half widths and depths become cell counts; a far width of 80 with r = 5 gives
		// round(40/5)+1 = 9.
		_maxViewCellX = Mathf.RoundToInt(topW*0.5f / cellRadius) + 1;
		_minViewCellX = Mathf.RoundToInt(bottomW*0.5f / cellRadius) + 1;
		_maxViewCellZ = Mathf.RoundToInt(topZ*0.5f / cellRadius) + 1;
		_minViewCellZ = Mathf.RoundToInt(bottomZ*0.5f / cellRadius) + 1;

		Messenger.Invoke(MapCamera.EventType.RecalculateViewSize);
	}
	
	
	
	static float CalcHypotenuseByCos(float a, float angle)
	{
		return a / Mathf.Cos(angle * Mathf.Deg2Rad);
	}
	
	static float CalcCathetus(float hyp, float a)
	{
		return Mathf.Sqrt(hyp * hyp - a * a);
	}
	
	/// <summary>
	/// Equals a·tan(angle), built from the two helpers above.
	/// </summary>
	static float CalcChathetusByCosAngle(float a, float angle)
	{
		return CalcCathetus(CalcHypotenuseByCos(a, angle), a);
	}
	
	public void UpdateView(bool onStart = false)
	{
		// The first SetPosition places the camera so the projection uses the current pose; the
		// borders depend on the new cell counts, so they are computed last.
		SetPosition();
		CalcViewDataTrapezoid();
		SetCameraBorders();
		
		// приведение текущей позиции в соответствии со сменой параметров
		SetPosition(onStart);
	}

	public IEnumerable<int> GetViewCells()
	{
		MapInfo mapInfo = map.mapInfo;
		int rows = mapInfo.rows;
		int cols = mapInfo.cols;

		// Rows run from the near edge to the far edge, and the width grows from the near count
		// toward the far one. Example: near 4, far 8, dz 10: the first row gets percent √12/10 ≈
		// 0.35 and width round(0.35·4+4) = 5; from the third row percent reaches 1 and the width
		// is 8.
		int minZ = Mathf.Max(0, row - _minViewCellZ);
		int maxZ = Mathf.Min(rows - 1, row + _maxViewCellZ);
		int dx = _maxViewCellX - _minViewCellX;
		int dz = _maxViewCellZ + _minViewCellZ;

		for (int r = minZ; r <= maxZ; r++)
		{
			float percent = Mathf.Min(1, (r - minZ + 1) * Mathf.Sqrt(dz * 1.2f) / dz);
			int width = Mathf.RoundToInt(percent * dx + _minViewCellX);

			// The window is widened one cell to the left on rows where MathUtils.Even(r) holds and
			// one to the right on the others, then clipped to the map.
			int minX = Mathf.Max(0, col - (width / 2) + (MathUtils.Even(r) ? -1 : 0));
			int maxX = Mathf.Min(cols - 1, col + (width / 2) + (MathUtils.Even(r) ? 0 : 1));

			for (int c = minX; c <= maxX; c++)
			{
				yield return mapInfo.ToIndex(c, r);
			}
		}
	}

	/// <summary>
	/// Yields the same cells, in the same order, as GetViewCells.
	/// </summary>
	public IEnumerable<int> GetViewCellsWithoutBorders()
	{
		MapInfo mapInfo = map.mapInfo;
		int rows = mapInfo.rows;
		int cols = mapInfo.cols;

		int minZ = Mathf.Max(0, row - _minViewCellZ);
		int maxZ = Mathf.Min(rows - 1, row + _maxViewCellZ);
		int dx = _maxViewCellX - _minViewCellX;
		int dz = _maxViewCellZ + _minViewCellZ;

		for (int r = minZ; r <= maxZ; r++)
		{
			float percent = Mathf.Min(1, (r - minZ + 1) * Mathf.Sqrt(dz * 1.2f) / dz);
			int width = Mathf.RoundToInt(percent * dx + _minViewCellX);

			int minX = Mathf.Max(0, col - (width / 2) + (MathUtils.Even(r) ? -1 : 0));
			int maxX = Mathf.Min(cols - 1, col + (width / 2) + (MathUtils.Even(r) ? 0 : 1));

			for (int c = minX; c <= maxX; c++)
			{
				yield return mapInfo.ToIndex(c, r);
			}
		}
	}

	public Vector3 GetDesiredPosition()
	{
		// target must be set; the offset is added along world axes and does not turn with the
		// target.
		Vector3 desired = target.position + _deltaPosition;
		if (checkBorders)
		{
			desired.x = Mathf.Clamp(desired.x, min.x, max.x);
			desired.y = Mathf.Clamp(desired.y, min.y, max.y);
			desired.z = Mathf.Clamp(desired.z, min.z, max.z);
		}
		return desired;
	}

	public void SetPosition(bool onStart = false)
	{
		// The follower is reset to the snapped point so easing continues from there; before Start
		// creates the follower, this step is skipped.
		_transform.ChangePosition(GetDesiredPosition());
		_transform.ChangeAngles(followRotate ? (target.eulerAngles + _deltaRotation) : _deltaRotation);
		if (_follower != null)
		{
			_follower.Reset(GetDesiredPosition());
		}
		// onStart is passed on to ChangePoint only when the cell actually changes.
		UpdateCoord(onStart);
	}

	public void SetSmoothPosition()
	{
		// Rotation is applied at once; only the position is eased.
		_transform.eulerAngles = followRotate ? (target.eulerAngles + _deltaRotation) : _deltaRotation;
		_transform.position = _follower.Update(GetDesiredPosition(), Time.deltaTime);
	}

	void OnEnable()
	{
		if (_transform == null)
		{
			_transform = transform;
		}
		// After re-enabling, the next LateUpdate snaps instead of easing.
		_isFirstFrame = true;
	}
	
	Vector3 CalcPlanePoint(float x, float y)
	{
		Vector3 cameraPosition = transform.position;
		Quaternion rotation = MathUtils.DirectionToRotation(transform.forward);
		Camera camera = base.camera;
		float distance = camera.farClipPlane;
		Plane plane = new Plane(Vector3.up, Vector3.zero);
		// The offset point lies at far-plane depth in the camera's facing; the returned point is
		// where the line through the camera and that point meets the plane y = 0.
		Vector3 directionPoint = cameraPosition + rotation * new Vector3(x, y, distance);
		Vector3 direction = (cameraPosition - directionPoint).normalized;
		float enter;
		plane.Raycast(new Ray(cameraPosition, direction), out enter);
		return cameraPosition + direction * enter;
	}
	
	
	/// <summary>
	/// Draws lines from the camera to the ground centre and to the four corners used by
	/// CalcViewDataTrapezoid.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Camera camera = base.camera;
		float ratio = camera.pixelWidth / camera.pixelHeight;
		float verticalAngle = camera.fieldOfView;
		float cameraDistance = camera.farClipPlane;
		
		float hyp = CalcHypotenuseByCos(cameraDistance, verticalAngle * 0.5f);
		float horHyp = CalcHypotenuseByCos(cameraDistance, verticalAngle * 0.5f * ratio);
		
		float horz = Mathf.Sqrt(hyp * hyp - cameraDistance * cameraDistance);
		float horzHor = Mathf.Sqrt(horHyp * horHyp - cameraDistance * cameraDistance);
		
		Vector3 leftFarPoint = CalcPlanePoint(-horzHor, horz);
		Vector3 rightFarPoint = CalcPlanePoint(horzHor, horz);
		Vector3 rightNearPoint = CalcPlanePoint(horzHor, -horz);
		Vector3 leftNearPoint = CalcPlanePoint(-horzHor, -horz);

		Vector3 cameraPoint = transform.position;
		Vector3 center = CalcPlanePoint(0, 0);
		
		Gizmos.color = Color.black;
		Gizmos.DrawLine(cameraPoint, center);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(cameraPoint, leftFarPoint);
		Gizmos.color = Color.green;
		Gizmos.DrawLine(cameraPoint, rightFarPoint);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(cameraPoint, rightNearPoint);
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(cameraPoint, leftNearPoint);
	}
	

}
