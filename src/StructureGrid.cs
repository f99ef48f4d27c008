/*
 * Keeps the placement grid's state in two tile systems, one for occupied cells and one for tile
 * types, and toggles the visibility of the debug layers. An object's footprint is split into cell
 * positions by BreakUpObstacle, and GetSquare maps each position to an integer cell. That cell is
 * then marked, tested for occupancy or checked against allowed tile types. A static Instance is
 * set in Awake and cleared in OnDestroy, and other components reach the grid through it.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
public class StructureGrid : MonoBehaviour
{
    /// <summary>
    /// The setters below write both the public and the private copy of each flag. The getters and
    /// the visibility updates read only the private copies.
    /// </summary>
    public bool _ShowOccupied;
    public bool _ShowTileType;
    public bool _ShowEditModeLandIndicator;
    public bool _ShowLine;
    private bool _showOccupied;
    private bool _showTileType;
    private bool _showEditModeLandIndicator;
    private bool _showLine;
    public Material LineMaterial;
    public float LineWidth = 1f;
    public Color LineColor = Color.green;
    /// <summary>
    /// Built lazily by CreateLine. A non-null _gridLineObject marks the line as already built.
    /// </summary>
    private VectorLine _gridLine;
    private GameObject _gridLineObject;
    private Transform _cachedTransform;
    public GFRectGrid Grid;
    public Rotorz.Tile.TileSystem OccupiedMatrix;
    public Rotorz.Tile.Brush[] OccupiedBrushes;
    public Rotorz.Tile.TileSystem TileTypeMatrix;
    public Rotorz.Tile.TileSystem EditModeLandIndicator;
    public static StructureGrid Instance;
    public bool ShowOccupied
    {
        get
        {
            return _showOccupied;
        }
        set
        {
            _showOccupied = value;
            _ShowOccupied = value;
            UpdateShowOccupiedMatrix();
        }
    }
    public bool ShowTileType
    {
        get
        {
            return _showTileType;
        }
        set
        {
            _showTileType = value;
            _ShowTileType = value;
            UpdateShowTileTypeMatrix();
        }
    }
    public bool ShowEditModeLandIndicator
    {
        get
        {
            return _showEditModeLandIndicator;
        }
        set
        {
            _showEditModeLandIndicator = value;
            _ShowEditModeLandIndicator = value;
            UpdateShowEditModeLandIndicator();
        }
    }
    public bool ShowLine
    {
        get
        {
            return _showLine;
        }
        set
        {
            _showLine = value;
            _ShowLine = value;
            // CreateLine must run first so that UpdateShowLine has a line to toggle. Once the line
            // exists, CreateLine does nothing.
            CreateLine();
            UpdateShowLine();
        }
    }
    /// <summary>
    /// Writes the same state to every cell the footprint covers.
    /// </summary>
    public void SetOccupied(Vector3 position, Vector3 scale, bool isOccupied, int occupiedType = 0)
    {
        Vector3[,] expanded = BreakUpObstacle(position, scale);
        foreach (Vector3 pos in expanded)
        {
            int[] square = GetSquare(pos);

            SetOccupied(square[0], square[1], isOccupied, occupiedType);
        }
    }
    /// <summary>
    /// Returns true as soon as any covered cell reads as occupied. GetOccupied counts cells off the
    /// matrix as occupied, so a footprint that crosses the edge always intersects.
    /// </summary>
    public bool CalculateIntersect(Vector3 position, Vector3 scale)
    {
        Vector3[,] expanded = BreakUpObstacle(position, scale);
        foreach (Vector3 pos in expanded)
        {
            int[] square = GetSquare(pos);

            if (GetOccupied(square[0], square[1]))
                return true;
        }
        return false;
    }
    /// <summary>
    /// True only when every covered cell has a type in tileTypes and each listed type appears at
    /// least once. For example, with {1,2}, cells of types 1,1,2 pass but 1,1,1 fail. Duplicate
    /// types collapse to one key. An empty list always fails, because the footprint has at least
    /// one cell.
    /// </summary>
    public bool MatchTileTypes(Vector3 position, Vector3 scale, params int[] tileTypes)
    {
        Vector3[,] expanded = BreakUpObstacle(position, scale);
        Dictionary<int, int> counts = new Dictionary<int, int>();
        foreach (int tileType in tileTypes)
        {
            counts[tileType] = 0;
        }
        foreach (Vector3 pos in expanded)
        {
            int[] square = GetSquare(pos);
            int tileType = GetTileType(square[0], square[1]);
            if (!counts.ContainsKey(tileType))
                return false;
            counts[tileType] = counts[tileType] + 1;
        }
        foreach (int count in counts.Values)
        {
            if (count == 0)
                return false;
        }
        return true;
    }
    /// <summary>
    /// The footprint is the rounded x and z scale, at least 1 cell each way, centred on the
    /// position. For example, x=3 gives offsets -1, 0, +1, and x=2 starts at -0.5, giving -0.5 and
    /// +0.5 when the spacing is 1.
    /// </summary>
    public Vector3[,] BreakUpObstacle(Vector3 position, Vector3 scale)
    {
        int[] args = new int[]{
            Mathf.Max(1, Mathf.RoundToInt(scale.x)),
            Mathf.Max(1, Mathf.RoundToInt(scale.z))
        };
        Vector3[] adjustedDirection = new Vector3[2];
        for (int index = 0; index < 2; ++index)
        {
            if (args[index] % 2 == 0)
                adjustedDirection[index] = (-args[index] * 0.5f + 0.5f) * (index == 0 ? Vector3.right : Vector3.forward);
            else
                adjustedDirection[index] = -(args[index] - 1) * 0.5f * (index == 0 ? Vector3.right : Vector3.forward);
        }
        Vector3[,] expanded = new Vector3[args[0], args[1]];
        for (int x = 0; x < args[0]; x++)
        {
            for (int z = 0; z < args[1]; z++)
            {
                expanded[x, z] = position + adjustedDirection[0] + adjustedDirection[1] + Vector3.Scale(new Vector3(x, 0f, z), Grid.spacing);
            }
        }
        return expanded;
    }
    /// <summary>
    /// The nearest box coordinate is shifted by half a cell and rounded, so a box centre of 3.5
    /// gives index 3.
    /// </summary>
    int[] GetSquare(Vector3 position)
    {
        int[] square = new int[2];
        Vector3 squarePos = Grid.NearestBoxG(position);
        square[0] = Mathf.RoundToInt(squarePos.x - 0.5f);
        square[1] = Mathf.RoundToInt(squarePos.z - 0.5f);
        return square;
    }
    /// <summary>
    /// x is checked against rows and z against columns. A missing matrix or any index out of range
    /// reads as occupied, so placement is refused there.
    /// </summary>
    public bool GetOccupied(int x, int z)
    {
        if (OccupiedMatrix == null)
            return true;
        if (x < 0 || x >= OccupiedMatrix.RowCount)
            return true;
        if (z < 0 || z >= OccupiedMatrix.ColumnCount)
            return true;
        Rotorz.Tile.TileData tileData = OccupiedMatrix.GetTile(x, z);
        return (tileData != null && !tileData.Empty);
    }
    /// <summary>
    /// When no brush exists for occupiedType, a raw TileData is written whose Empty flag reflects
    /// isOccupied. Otherwise the cell is painted with that brush or erased.
    /// </summary>
    public void SetOccupied(int x, int z, bool isOccupied, int occupiedType = 0)
    {
        if (OccupiedMatrix == null)
            return;
        if (OccupiedBrushes == null || occupiedType >= OccupiedBrushes.Length)
        {
            OccupiedMatrix.SetTile(x, z, new Rotorz.Tile.TileData() {
                Empty = (isOccupied == false),
                tilesetIndex = occupiedType,
            });
        }
        else
        {
            if (isOccupied)
                OccupiedBrushes[occupiedType].Paint(OccupiedMatrix, x, z);
            else
                OccupiedMatrix.EraseTile(x, z);
        }
    }
    /// <summary>
    /// Both bulk edit wrappers do nothing when the matrix is missing or already in the requested
    /// mode, so repeated calls never begin or end twice.
    /// </summary>
    public void StartEditOccupiedMatrix()
    {
        if (OccupiedMatrix == null)
            return;
        if (OccupiedMatrix.BulkEditMode)
            return;
        OccupiedMatrix.BeginBulkEdit();
    }
    public void EndEditOccupiedMatrix()
    {
        if (OccupiedMatrix == null)
            return;
        if (OccupiedMatrix.BulkEditMode == false)
            return;
        OccupiedMatrix.EndBulkEdit();
    }
    /// <summary>
    /// The type is read from the brush name with the "TileType_" prefix removed, so "TileType_3"
    /// gives 3. An unparsable name, an empty cell or an index out of range all give 0.
    /// </summary>
    public int GetTileType(int x, int z)
    {
        if (TileTypeMatrix == null)
            return 0;
        if (x < 0 || x >= TileTypeMatrix.RowCount)
            return 0;
        if (z < 0 || z >= TileTypeMatrix.ColumnCount)
            return 0;
        Rotorz.Tile.TileData tileData = TileTypeMatrix.GetTile(x, z);
        if (tileData == null)
            return 0;
        if (tileData.brush == null)
            return 0;
        int tileType;
        return (int.TryParse(tileData.brush.name.Replace("TileType_", string.Empty), out tileType) ? tileType : 0);
    }
    /// <summary>
    /// Builds the line at most once, and only when a grid is assigned.
    /// </summary>
    void CreateLine()
    {
        if (Grid != null && _gridLineObject == null)
        {
            _gridLine = new VectorLine("Grid Lines", Grid.GetVectrosityPoints(Grid.renderFrom, Grid.renderTo), LineColor, LineMaterial, LineWidth);
            _gridLine.Draw3D();
            _gridLineObject = _gridLine.vectorObject;
        }
    }
    void UpdateShowLine()
    {
        if (_gridLine != null)
        {
            _gridLine.active = ShowLine;
        }
    }
    void UpdateShowOccupiedMatrix()
    {
        if (OccupiedMatrix != null)
            OccupiedMatrix.gameObject.SetActive(ShowOccupied);
    }
    void UpdateShowTileTypeMatrix()
    {
        if (TileTypeMatrix != null)
            TileTypeMatrix.gameObject.SetActive(ShowTileType);
    }
    void UpdateShowEditModeLandIndicator()
    {
        if (EditModeLandIndicator != null)
            EditModeLandIndicator.gameObject.SetActive(ShowEditModeLandIndicator);
    }
    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // Raises any width below 1 to 1 before the line can be built with it.
        if (LineWidth < 1f)
            LineWidth = 1f;
        // Applies the current private flags to the line and the three tile layers.
        UpdateShowLine();
        UpdateShowOccupiedMatrix();
        UpdateShowTileTypeMatrix();
        UpdateShowEditModeLandIndicator();
    }

    /// <summary>
    /// Destroys the line only if it was built, then clears the static Instance.
    /// </summary>
    void OnDestroy()
    {
        if (_gridLineObject != null)
        {
            VectorLine.Destroy(ref _gridLine);
            _gridLine = null;
            _gridLineObject = null;
        }
        Instance = null;
    }
}
