// Stand-in for Rotorz Tile System (Rotorz.Tile): a grid of tile data painted with brushes; a tile's object holds no art.
using UnityEngine;

namespace Rotorz.Tile
{
	public struct TileIndex
	{
		public int row;
		public int column;

		public TileIndex(int row, int column)
		{
			this.row = row;
			this.column = column;
		}

		public static bool operator ==(TileIndex lhs, TileIndex rhs)
		{
			return lhs.row == rhs.row && lhs.column == rhs.column;
		}

		public static bool operator !=(TileIndex lhs, TileIndex rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			return obj is TileIndex && this == (TileIndex)obj;
		}

		public override int GetHashCode()
		{
			return row * 31 + column;
		}
	}

	public class TileData
	{
		public Brush brush;
		public int tilesetIndex = -1;
		public int variationIndex;

		internal TileSystem system;
		internal TileIndex index;
		internal GameObject made;

		// The painted tile's object, under its system at its place; made when first asked for.
		public GameObject gameObject
		{
			get
			{
				if (made == null && system != null)
				{
					made = new GameObject("Tile");
					made.transform.parent = system.transform;
					made.transform.position = system.WorldPositionFromTileIndex(index.row, index.column, true);
				}
				return made;
			}
		}

		public bool Empty { get; set; }
	}

	public class Brush : ScriptableObject
	{
		public TileData Paint(TileSystem system, int row, int column)
		{
			return Paint(system, new TileIndex(row, column), 0);
		}

		public TileData Paint(TileSystem system, TileIndex index, int variation)
		{
			if (!system.Holds(index))
				return null;
			var tile = new TileData { brush = this, variationIndex = variation, system = system, index = index };
			system.SetTile(index.row, index.column, tile);
			return tile;
		}
	}

	// Row-major grid laid out from the system's position, one CellSize per tile.
	public class TileSystem : MonoBehaviour
	{
		[SerializeField] int rows;
		[SerializeField] int columns;
		[SerializeField] Vector3 cellSize = Vector3.one;

		// Row-major, RowCount * ColumnCount.
		TileData[] mTiles;
		// A system never made with CreateSystem (a blank placeholder of a prefab's system) grows to
		// hold each tile painted on it, as the scene's system, which covers the map, holds them all.
		bool created;

		public int RowCount { get { return rows; } }
		public int ColumnCount { get { return columns; } }
		public Vector3 CellSize { get { return cellSize; } }
		public bool BulkEditMode { get; private set; }

		TileData[] Tiles
		{
			get
			{
				if (mTiles == null || mTiles.Length != rows * columns)
					mTiles = new TileData[rows * columns];
				return mTiles;
			}
		}

		// Makes the system rows by columns of tiles of the given size; the chunks are not kept apart.
		public void CreateSystem(float tileWidth, float tileHeight, float tileDepth, int rows, int columns, int chunkWidth, int chunkHeight)
		{
			this.rows = rows;
			this.columns = columns;
			cellSize = new Vector3(tileWidth, tileHeight, tileDepth);
			mTiles = null;
			created = true;
		}

		internal bool Holds(TileIndex index)
		{
			if (!created && index.row >= 0 && index.column >= 0 && !InBounds(index))
			{
				TileData[] old = Tiles;
				int oldRows = rows, oldColumns = columns;
				rows = Mathf.Max(rows, index.row + 1);
				columns = Mathf.Max(columns, index.column + 1);
				for (int row = 0; row < oldRows; row++)
					System.Array.Copy(old, row * oldColumns, Tiles, row * columns, oldColumns);
			}
			return InBounds(index);
		}

		internal bool InBounds(TileIndex index)
		{
			return index.row >= 0 && index.row < rows && index.column >= 0 && index.column < columns;
		}

		public void BeginBulkEdit()
		{
			BulkEditMode = true;
		}

		public void EndBulkEdit()
		{
			BulkEditMode = false;
		}

		public TileData GetTile(int row, int column)
		{
			return GetTile(new TileIndex(row, column));
		}

		public TileData GetTile(TileIndex index)
		{
			return InBounds(index) ? Tiles[index.row * columns + index.column] : null;
		}

		public void SetTile(int row, int column, TileData tile)
		{
			if (InBounds(new TileIndex(row, column)))
				Tiles[row * columns + column] = tile;
		}

		public void EraseTile(int row, int column)
		{
			TileData tile = GetTile(row, column);
			if (tile != null && tile.made != null)
				Object.Destroy(tile.made);
			SetTile(row, column, null);
		}

		public void EraseTile(TileIndex index)
		{
			EraseTile(index.row, index.column);
		}

		public void RefreshSurroundingTiles(int row, int column)
		{
		}

		public Vector3 WorldPositionFromTileIndex(int row, int column, bool world)
		{
			Vector3 local = new Vector3((column + 0.5f) * cellSize.x, 0f, -(row + 0.5f) * cellSize.z);
			return world ? transform.position + local : local;
		}

		public TileIndex ClosestTileIndexFromWorld(Vector3 worldPoint)
		{
			Vector3 local = worldPoint - transform.position;
			int row = Mathf.Clamp(Mathf.FloorToInt(-local.z / cellSize.z), 0, Mathf.Max(rows - 1, 0));
			int column = Mathf.Clamp(Mathf.FloorToInt(local.x / cellSize.x), 0, Mathf.Max(columns - 1, 0));
			return new TileIndex(row, column);
		}
	}
}
