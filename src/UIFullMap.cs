/*
 * Draws the zoomable world map: a scaled map texture inside a clipped panel, views for ports and
 * quest cells, the player's ship, a marker on the active quest's cell, and a line from the ship to
 * that marker. OnShow sizes the texture, centres the view and starts CoInitialize, which rebuilds
 * every marker under _cellsRoot over several frames. All placement goes through CellPosition,
 * which turns a grid column and row into local units of the scaled map. To zoom, OnMapScale
 * changes _mapScale and then repositions everything. Dragging moves _pos, a normalised view centre
 * that UpdateMinimap clamps and applies to the clip panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIFullMap : MonoBehaviour {
    [SerializeField] private Transform _cellsRoot;
    [SerializeField] private UIPanel _mapClip;
    [SerializeField] private Transform _mapTexture;
    [SerializeField] private GameObject _playerPrefab;
    [SerializeField] private GameObject _activeCellPrefab;
    [SerializeField] private UIMapCellView _portViewPrefab;
    [SerializeField] private UIMapCellView _cellViewPrefab;
    [SerializeField] private UIMapCellView _questCellViewPrefab;
    [SerializeField] private Transform _line;

    /// <summary>
    /// Size of the map at scale 1; the size on screen is this multiplied by _mapScale.
    /// </summary>
    [SerializeField] private Vector2 _mapSize = new Vector2(1024, 1024);
    /// <summary>
    /// Current zoom per axis. OnMapScale keeps it within 0.25 to 1.
    /// </summary>
    [SerializeField] private Vector2 _mapScale = new Vector2(0.5f, 0.5f);

    Map _map;
    /// <summary>
    /// Centre of the visible window as a fraction of the scaled map size, so 0.5 is the middle.
    /// </summary>
    [SerializeField] Vector2 _pos = new Vector2();

    Transform _playerTransform;
    [SerializeField] Transform _activeCellTransform;
    /// <summary>
    /// Holds only the cells that got a view, so that UpdateCells can move them after a zoom.
    /// </summary>
    Dictionary<CellInfo, Transform> _cellsTransforms = new Dictionary<CellInfo, Transform>();

    private Vector2 GetMapSize() {
        // With the defaults this gives 1024 × 0.5 = 512 on each axis.
        return Vector2.Scale(_mapSize, _mapScale);
    }

    private Vector2 GetMapSize(Vector2 scale) {
        return Vector2.Scale(_mapSize, scale);
    }

    void OnEnable() {
        Messenger.AddListener(MapPlayerShip.EventType.ChangePoint, PlayerMove);
    }

    void OnDisable() {
        Messenger.RemoveListener(MapPlayerShip.EventType.ChangePoint, PlayerMove);
    }

    private void OnShow() {
        // _map must be set here, before any update method runs, because all of them read it.
        _map = Map.instance;

        Vector2 mapSize = GetMapSize();

        TransformUtils.ChangeLocalScale(_mapTexture,
                                        new Vector3(mapSize.x, mapSize.y, 1));

        MapPlayerShip playerShip = _map.playerShip;

        // The ship's column and row are turned into fractions of the grid, multiplied by fixed
        // factors and used as the first view centre. UpdateMinimap clamps the result.
        UpdateMinimap(new Vector2(playerShip.mapCol * 1.25f / _map.cols, playerShip.mapRow * 0.75f / _map.rows));

        MonoBehaviourUtils.StartCoroutine(this, CoInitialize);
    }

    private void PlayerMove() {
        UpdatePlayerPosition();
        UpdateLine();
    }

    /// <summary>
    /// Reapplies the current centre so that the clamp limits are worked out again for a new zoom.
    /// </summary>
    void UpdateMinimap() {
        UpdateMinimap(_pos);
    }

    //////////////////////////////////////
    //      Middle level functions      //
    //////////////////////////////////////

    IEnumerator CoInitialize() {
        // After more than five views in one frame, building waits for the next frame: views 1 to 5
        // go through, the sixth resets the counter and yields.
        int maxCellsPerFrame = 5;
        int currentCellsPerFrame = 0;

        // Old children and entries are removed first so that showing the map again never
        // duplicates markers.
        TransformUtils.DestroyChildren(_cellsRoot);
        _cellsTransforms.Clear();

        _playerTransform =
            ObjectUtils.Clone(_playerPrefab).transform;
        TransformUtils.ResetPRS(_playerTransform, _cellsRoot);
        UpdatePlayerPosition();

        // The ship marker and the active-cell marker are created before the line, because
        // UpdateLine reads both of their positions.
        _activeCellTransform =
            ObjectUtils.Clone(_activeCellPrefab).transform;
        TransformUtils.ResetPRS(_activeCellTransform,
                                _cellsRoot);
        UpdateActiveCell();

        UpdateLine();

        yield return null;
        MapInfo mapInfo = _map.mapInfo;

        foreach (CellInfo cell in mapInfo.cellInfoList) {
            // Ports and quest cells use their own prefabs, and every other cell uses the generic
            // one.
            UIMapCellView prefabCell = _cellViewPrefab;

            if (cell is PortCellInfo) {
                prefabCell = _portViewPrefab;
            }
            else if (cell is QuestCellInfo) {
                prefabCell = _questCellViewPrefab;
            }

            // Ports always get a view. Any other cell gets one only if it has an active quest
            // marked for the journal or the minimap.
            if (!(cell is PortCellInfo) && !ClrUnityUtils.Any(QuestInfo.GetActiveQuests(cell, false), (QuestInfo q) => q.viewJournal || q.viewMinimap)) {
                continue;
            }

            UIMapCellView cellView = ObjectUtils.Clone(prefabCell);
            cellView.SetCell(cell);

            TransformUtils.ResetPRS(cellView.transform, _cellsRoot);

            // A cell may appear only once in cellInfoList, since Dictionary.Add throws on a
            // duplicate key.
            _cellsTransforms.Add(cell, cellView.transform);

            this.UpdateCell(cell, cellView.transform);

            if (++currentCellsPerFrame > maxCellsPerFrame) {
                currentCellsPerFrame = 0;

                yield return null;
            }
        }

        // Places every view again with the current _mapScale, which a zoom may have changed during
        // the frames spent building.
        UpdateCells();
    }

    /// <summary>
    /// Keeps the clip window inside the map. With a map of 512 and a clip width of 400, the margin
    /// is 200, so _pos.x is clamped to 200/512 to 312/512, about 0.39 to 0.61.
    /// </summary>
    void UpdateMinimap(Vector2 pos) {
        _pos = pos;

        Transform clipTransform = _mapClip.transform;

        float relWidth = _mapClip.clipRange.z * 0.5f;
        float relHeight = _mapClip.clipRange.w * 0.5f;

        Vector2 mapSize = GetMapSize();
        float wclamp = mapSize.x - relWidth;
        float hclamp = mapSize.y - relHeight;

        _pos.x = Mathf.Clamp(_pos.x, relWidth / mapSize.x,
                             wclamp / mapSize.x);
        _pos.y = Mathf.Clamp(_pos.y, relHeight / mapSize.y,
                             hclamp / mapSize.y);

        float xPos = mapSize.x * _pos.x;
        float yPos = mapSize.y * _pos.y;

        Vector4 clipRange = _mapClip.clipRange;
        clipRange.x = xPos;
        clipRange.y = yPos;
        // The clip centre moves by +xPos while the panel moves by −xPos. The window therefore
        // stays put on screen and the map content scrolls under it.
        _mapClip.clipRange = clipRange;

        clipTransform.localPosition = new Vector3(-xPos, -yPos, 0);
    }

    /// <summary>
    /// Used after a zoom, since each position and scale depends on _mapScale.
    /// </summary>
    void UpdateObjects() {
        UpdateCells();
        UpdatePlayerPosition();
        UpdateActiveCell();
        UpdateLine();
    }

    void UpdateCells() {
        // Markers are scaled by _mapScale, so their size follows the zoom.
        var newScale = new Vector3(_mapScale.x, _mapScale.y, 1);

        foreach (var item in _cellsTransforms) {
            CellInfo cell = item.Key;
            Transform t = item.Value;

            TransformUtils.ChangeLocalPosition(t, CellPosition(cell.col, cell.row));
            TransformUtils.ChangeLocalScale(t, newScale);
        }
    }

    void UpdateCell(CellInfo cellInfo, Transform cellTransform) {
        var newScale = new Vector3(_mapScale.x, _mapScale.y, 1);

        TransformUtils.ChangeLocalPosition(cellTransform, CellPosition(cellInfo.col, cellInfo.row));
        TransformUtils.ChangeLocalScale(cellTransform, newScale);
    }

    void UpdatePlayerPosition() {
        var newScale = new Vector3(_mapScale.x, _mapScale.y, 1);
        MapPlayerShip playerShip = _map.playerShip;

        TransformUtils.ChangeLocalPosition(_playerTransform, CellPosition(playerShip.mapCol, playerShip.mapRow));
        TransformUtils.ChangeLocalScale(_playerTransform, newScale);
    }

    void UpdateActiveCell() {
        var newScale = new Vector3(_mapScale.x, _mapScale.y, 1);
        MapInfo mapInfo = _map.mapInfo;
        QuestInfo activeQuest = Storyline.instance.activeQuest;

        // The marker is hidden when there is no active quest or that quest has no cell.
        if (activeQuest == null || activeQuest.cell == null) {
            GameObjectUtils.ChangeActive(_activeCellTransform.gameObject, false);
        }
        else {
            // The cell is turned into an index and back into a column and row through
            // CellPosition(int).
            int index = mapInfo.ToIndex(activeQuest.cell.col, activeQuest.cell.row);

            GameObjectUtils.ChangeActive(_activeCellTransform.gameObject, true);

            TransformUtils.ChangeLocalPosition(_activeCellTransform, CellPosition(index));
            TransformUtils.ChangeLocalScale(_activeCellTransform, newScale);

            UpdateLine();
        }
    }

    void SelectCell(GameObject go) {
    }

    void SelectActiveCell(Vector3 point) {
        Vector2 wsize = new Vector2(this._mapClip.clipRange.z, this._mapClip.clipRange.w);
        Vector2 wpos = new Vector2(this._mapClip.clipRange.x, this._mapClip.clipRange.y);

        Vector2 position = (Vector2)point;
        position = Vector2.Scale(position, wsize);
        position += (wpos -= (wsize *= 0.5f));

        UpdateActiveCell();
    }

    void OnMapDrag(Vector2 delta) {
        // The drag delta is scaled by _mapScale.InversValues() and added to _pos. The sum is first
        // held within 0 to 1, and then UpdateMinimap applies the tighter clamp for the window.
        delta = Vector2.Scale(_mapScale.InversValues(), delta);
        Vector2 pos = new Vector2(Mathf.Clamp01(_pos.x + delta.x), Mathf.Clamp01(_pos.y + delta.y));

        UpdateMinimap(pos);
    }

    /// <summary>
    /// Multiplies the zoom by delta and clamps it to 0.25 to 1. At scale 1, a factor of 1.1 clamps
    /// back to 1, equals the old scale and returns early.
    /// </summary>
    void OnMapScale(float delta) {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        float ratio = (float) screenWidth / screenHeight;

        float manualHeight =
            UI.instance.GetParentComponent<UIRoot>().manualHeight;
        float manualWidth = ratio * manualHeight;

        Vector2 newScale = _mapScale * delta;

        newScale.x = Mathf.Clamp(newScale.x, 0.25f, 1);
        newScale.y = Mathf.Clamp(newScale.y, 0.25f, 1);

        if (newScale == _mapScale) {
            return;
        }

        Vector2 mapSize = GetMapSize(newScale);

        // The new scale is kept only if both sides of the resulting map reach manualWidth, the UI
        // width at the screen's aspect ratio. At 4:3 with manualHeight 640, the limit is about
        // 853, so 0.9 × 1024 = 921.6 passes and 0.8 gives 819.2 and is refused.
        if (mapSize.x >= manualWidth && mapSize.y >= manualWidth) {
            _mapScale = newScale;

            Vector2 mapSize2 = GetMapSize();

            TransformUtils.ChangeLocalScale(_mapTexture,
                                            new Vector3(mapSize2.x,
                                                     mapSize2.y, 1));
            UpdateObjects();
            UpdateMinimap();
        }
    }

    //////////////////////////////////////
    //            GamePlay              //
    //////////////////////////////////////

    Vector3 CellPosition(int index) {
        MapInfo mapInfo = _map.mapInfo;
        int col, row;
        mapInfo.ToCoord(index, out col, out row);

        return CellPosition(col, row);
    }

    /// <summary>
    /// Returns the corner of a cell, not its centre. On a 512-wide map with 32 columns each cell is
    /// 16 units wide, so column 10 sits at x = 160.
    /// </summary>
    Vector3 CellPosition(int col, int row) {
        Vector2 mapSize = GetMapSize();

        float wcs = mapSize.x / _map.cols;
        float hcs = mapSize.y / _map.rows;

        float wpos = wcs * col;
        float hpos = hcs * row;

        return new Vector3(wpos, hpos, 0);
    }

    int PositionToIndex(Vector3 pos) {
        int col, row;
        PositionToCoord(pos, out col, out row);

        MapInfo mapInfo = _map.mapInfo;
        return mapInfo.ToIndex(col, row);
    }

    /// <summary>
    /// This is the inverse of CellPosition, rounded to the nearest cell: x = 170 gives 170/16 =
    /// 10.6, which is column 11.
    /// </summary>
    void PositionToCoord(Vector3 pos, out int col, out int row) {
        Vector2 mapSize = GetMapSize();

        float wcs = mapSize.x / _map.cols;
        float hcs = mapSize.y / _map.rows;

        col = Mathf.RoundToInt((pos.x) / wcs);
        row = Mathf.RoundToInt((pos.y) / hcs);
    }

    void OnDrawGizmosSelected() {
        Vector3 pos = _cellsRoot.position;

        // Outside play mode there is no Map, so a 30 × 30 grid is drawn instead.
        int w = Application.isPlaying ? _map.cols : 30;
        int h = Application.isPlaying ? _map.rows : 30;

        Vector2 mapSize = GetMapSize();
        float wcs = mapSize.x / w;
        float hcs = mapSize.y / h;

        Vector3 size = Vector3.Scale(new Vector3(wcs, hcs, 0.001f), this._cellsRoot.lossyScale);
        for (int i = 0; i < w; i++) {
            for (int j = 0; j < h; j++) {
                Vector3 v3Center;

                if (Application.isPlaying) {
                    v3Center = CellPosition(i, j);
                } else {
                    v3Center = new Vector3(i * wcs, j * hcs, 0.0f);
                }

                Gizmos.DrawWireCube(pos + Vector3.Scale(this._cellsRoot.lossyScale, v3Center), size);
            }
        }
    }

    /// <summary>
    /// The line starts at the ship and is rotated toward the active-cell marker. Its x scale grows
    /// with the distance between the two.
    /// </summary>
    void UpdateLine() {
        if (_activeCellTransform == null || !_activeCellTransform.gameObject.activeSelf) {
            _line.gameObject.SetActive(false);
        }
        else {
            _line.gameObject.SetActive(true);

            _line.position = _playerTransform.position;

            Vector3 pos2 = _line.position;
            Vector3 pos1 = _activeCellTransform.position;

            Vector3 v = pos1 - pos2;

            var angle = Vector3.Angle(v, Vector3.right);
            // Vector3.Angle has no sign (0 to 180), so the angle is negated when the target lies
            // below the ship.
            angle *= pos2.y <= pos1.y ? 1 : -1;

            var rotation = _line.rotation;
            Vector3 euler = rotation.eulerAngles;
            euler.z = angle;
            rotation.eulerAngles = euler;
            _line.rotation = rotation;

            _line.localScale = new Vector3(Vector3.Distance(_line.position, _activeCellTransform.position) * 768 / 2, 4, 1);
        }
    }

    /// <summary>
    /// Each zoom step changes the scale by 10% through OnMapScale.
    /// </summary>
    void ZoomIn() {
        OnMapScale(1.1f);
    }

    void ZoomOut() {
        OnMapScale(0.9f);
    }
}
