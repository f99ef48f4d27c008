/*
 * Moves a placeable object over the grid in response to FingerGestures tap and drag messages. Each
 * move raycasts onto the "Grid" layer, aligns the hit point to the grid and applies a vertical
 * offset. When painting is allowed, a move may only reach the same or an orthogonally adjacent
 * free tile, and the tile is then painted through TilePainter. Intersection with occupied cells is
 * checked through StructureGrid.Instance, which tints the model and raises onIntersectChanged when
 * the result flips. A GameObject named "Grid" with a GFGrid and a live StructureGrid must both
 * exist.
 */
using System;
using Pathfinding;
using Rotorz.Tile;
using UnityEngine;

public class TileController : MonoBehaviour
{
    #region event
    /// <summary>
    /// The explicit accessors wrap a private delegate, which is raised only from the IsIntersect
    /// setter.
    /// </summary>
    private EventHandler _onIntersectChanged;
    public event EventHandler onIntersectChanged {
        add { 
            _onIntersectChanged += value;

        }
        remove {
            _onIntersectChanged -= value;
        }
    }
    #endregion
    #region properties
    FingerGestures.Finger draggingFinger;
    GestureRecognizer gestureRecognizer;
    public GFGrid grid;
    public float offsetY = 0;
    Transform cachedTransform;
    public Vector3 scale;
    public Vector3 lastPosition;
    public Vector3 lastRotation;
    public Vector3 lastScale;
    public Transform movePlane;
    public Transform basePlane;
    public Transform indicator;
    private bool _dragging;
    public bool Dragging {
        get {
            return _dragging;
        }
        private set {
            if (_dragging != value) {
                _dragging = value;
            }
        }
    }
    public bool allowDragging = false;
    public bool allowPainting = false;
    public Renderer modelRenderer;
    private bool _isIntersect;
    /// <summary>
    /// The setter acts only on a change: it tints the model red or green and raises the event.
    /// modelRenderer must be assigned before the first change.
    /// </summary>
    public bool IsIntersect {
        get {
            return _isIntersect;
        }
        private set {
            if (_isIntersect != value) {
                _isIntersect = value;
                if (_isIntersect) {
                    modelRenderer.material.SetColor("_TintColor", Color.red);
                } else {
                    modelRenderer.material.SetColor("_TintColor", Color.green);
                }
                if (_onIntersectChanged != null) {
                    _onIntersectChanged(this, EventArgs.Empty);
                }
            }
        }
    }
    #endregion
    #region Methods
    void Awake()
    {
        cachedTransform = transform;
        // Looks up the grid by name, so a scene without a "Grid" object fails here.
        grid = GameObject.Find("Grid").GetComponent<GFGrid>();
    }
    // Use this for initialization
    void Start()
    {
        Align();
    }
    /// <summary>
    /// Snaps the position to the grid using the footprint scale, but only if a grid was found.
    /// </summary>
    public void Align()
    {
        if (grid) {
            cachedTransform.position = grid.AlignVector3(cachedTransform.position, scale, new GFBoolVector3(false));
        }
    }
    public bool CheckIntersect()
    {
        // Stores the result through the setter, so a change of state also updates the tint and
        // raises the event.
        IsIntersect = StructureGrid.Instance.CalculateIntersect(cachedTransform.position, scale);
        return IsIntersect;
    }
    /// <summary>
    /// Treats each indicator child except "Center" as a single cell and colours its UILabel red
    /// when the cell is occupied and green when it is free. Every such child needs a UILabel.
    /// </summary>
    public void UpdateIndicator()
    {
        for (int i = 0; i < indicator.childCount; i++) {
            Transform child = indicator.GetChild(i);
            if (child.name != "Center") {
                bool occupied = StructureGrid.Instance.CalculateIntersect(child.position, new Vector3(1f, 0f, 1f));
                if (occupied) {
                    child.GetComponentInChildren<UILabel>().color = Color.red;
                } else {
                    child.GetComponentInChildren<UILabel>().color = Color.green;
                }
            }
        }
    }
    void HandleFingerTap(TapGesture gesture)
    {
        if (enabled == false)
            return;

        // The single-pass loop lets each rejected check break out and skip the move.
        do {
            Ray ray = Camera.main.ScreenPointToRay(gesture.Fingers[0].Position);
            RaycastHit hit = new RaycastHit();
            Vector3 hitPoint = new Vector3();
            // Only hits on the "Grid" layer within 1000 units count. A miss leaves the object
            // where it is.
            if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("Grid"))) {
                hitPoint = hit.point;
            } else {
                break;
            }
            if (allowPainting) {
                TileIndex hitTileIdx = MonoSingleton<TilePainter>.Instance.CurrentSystem.ClosestTileIndexFromWorld(hitPoint);
                TileIndex thisTileIdx = MonoSingleton<TilePainter>.Instance.CurrentSystem.ClosestTileIndexFromWorld(cachedTransform.position);
                int rowSub = Mathf.Abs(thisTileIdx.row - hitTileIdx.row);
                int columnSub = Mathf.Abs(thisTileIdx.column - hitTileIdx.column);
                // Rejects a Manhattan distance of 2 or more. A diagonal step (row 1, column 1)
                // sums to 2, so only the same tile or an orthogonal neighbour is accepted.
                if (rowSub + columnSub >= 2) {
                    break;
                }
                if (StructureGrid.Instance.CalculateIntersect(hitPoint, new Vector3(1f, 0f, 1f)))
                    break;
            }
            // The order matters: set the raw hit point, align it to the grid, then compute the
            // height offset from the aligned position.
            cachedTransform.position = hitPoint;
            cachedTransform.position = grid.AlignVector3(cachedTransform.position, scale, new GFBoolVector3(false));
            cachedTransform.position = CalculateOffsetY();
            if (allowPainting)
            {
                UpdateIndicator();
                // Paints at the new position, after the indicator has been refreshed.
                MonoSingleton<TilePainter>.Instance.Paint(transform.position);
            }
        } while (false);
    }
    void OnFingerTap(TapGesture gesture)
    {
        HandleFingerTap(gesture);
    }
    /// <summary>
    /// Started begins a drag and records its finger. Updated moves the object only for that same
    /// finger. Any other phase ends the drag.
    /// </summary>
    void HandleFingerDrag(DragGesture gesture)
    {
        if (enabled == false)
            return;

        if (allowDragging == false)
            return;
        if (gesture.Phase == ContinuousGesturePhase.Started) {
            Dragging = true;
            draggingFinger = gesture.Fingers[0];
            if (allowPainting) {
                MonoSingleton<TilePainter>.Instance.Paint(transform.position);
            }
        }
        else if (Dragging) {
            if (gesture.Fingers[0] != draggingFinger)
                return;
            if (gesture.Phase == ContinuousGesturePhase.Updated)
            {
                Ray ray = Camera.main.ScreenPointToRay(draggingFinger.Position);
                RaycastHit hit = new RaycastHit();
                Vector3 hitPoint = new Vector3();
                if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("Grid"))) {
                    hitPoint = hit.point;
                } else {
                    return;
                }
                // Keeps the current height so that only x and z follow the finger.
                hitPoint.y = cachedTransform.position.y;
                // Runs before the move, so it reflects the position from the previous update.
                CheckIntersect();

                if (allowPainting) {
                    UpdateIndicator();
                    TileIndex hitTileIdx = MonoSingleton<TilePainter>.Instance.CurrentSystem.ClosestTileIndexFromWorld(hitPoint);
                    TileIndex thisTileIdx = MonoSingleton<TilePainter>.Instance.CurrentSystem.ClosestTileIndexFromWorld(cachedTransform.position);
                    int rowSub = Mathf.Abs(thisTileIdx.row - hitTileIdx.row);
                    int columnSub = Mathf.Abs(thisTileIdx.column - hitTileIdx.column);
                    // Uses the same adjacency rule as a tap, so a fast drag that skips a tile is
                    // ignored until the finger comes back within one step.
                    if (rowSub + columnSub >= 2) {
                        return;
                    }


                    if (StructureGrid.Instance.CalculateIntersect(hitPoint, new Vector3(1f, 0f, 1f))) {
                        return;
                    }
                }
                cachedTransform.position = hitPoint;
                cachedTransform.position = grid.AlignVector3(cachedTransform.position, scale, new GFBoolVector3(false));
                cachedTransform.position = CalculateOffsetY();
                if (allowPainting) {
                    MonoSingleton<TilePainter>.Instance.Paint(transform.position);
                }
            } else {
                Dragging = false;
            }
        }
    }
    void OnFingerDrag(DragGesture gesture)
    {
        HandleFingerDrag(gesture);
    }
    /// <summary>
    /// Clears the drag so a re-enabled component does not resume an old drag.
    /// </summary>
    void OnDisable()
    {
        if (Dragging) {
            Dragging = false;
        }
    }
    /// <summary>
    /// Replaces the grid-space height with offsetY scaled by the object's height. For example,
    /// offsetY 0.5 with scale.y 2 gives a grid y of 1.
    /// </summary>
    Vector3 CalculateOffsetY()
    {
        Vector3 pos = grid.WorldToGrid(cachedTransform.position);
        pos.y = offsetY * scale.y;
        return grid.GridToWorld(pos);
    }
    #endregion
}
