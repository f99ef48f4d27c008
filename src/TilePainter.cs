using System.Collections.Generic;
using System;
using Rotorz.Tile;
using LanteFen.Models.DB;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Paints ground tiles and shifts A* penalties: grass by -20000, other types by +20000.
/// </summary>
public class TilePainter : MonoSingleton<TilePainter>
{
	public Brush[] brushs;
	
	Brush _currentBrush;
	TileSystem _currentSystem;
	int _currentTileTypeId = 0;
	
	TileIndex _painted;
	Stack<UserTile> _paintedStack;

	public event EventHandler onTilePainted;
	
	public TileSystem CurrentSystem { get { return _currentSystem; } }
	public Brush CurrentBrush { get { return _currentBrush; } }
	public int PaintedCount { get { return _paintedStack.Count; } }

	public override void Init()
	{
		// (-1,-1) matches no tile, so the first mouse paint always goes ahead.
		_painted = new TileIndex(-1, -1);
		_paintedStack = new Stack<UserTile>();
	}

	public void SetTileSystem(TileSystem system)
	{
		_currentSystem = system;
	}

	public void SetBrush(int tileTypeId)
	{
		_currentTileTypeId = tileTypeId;
		// tileTypeId is 1-based: id 1 uses brushs[0].
		_currentBrush = brushs[tileTypeId-1];
	}

	public void Paint( IEnumerable<UserTile> tileList )
	{
		// Tile refresh waits for EndBulkEdit; queued penalty updates are flushed once before it.
		_currentSystem.BeginBulkEdit();
		foreach (var t in tileList)
		{
			var brush = brushs[t.TileTypeId - 1];
			brush.Paint(_currentSystem, t.Row, t.Column);
			//Paint penalty to the graph
			//The grass tile just contain the texture, but there is not a blocking wall (Astar,could spawn in the game, but can't enter )
			if (t.TileTypeId == 1)
			{
				GraphUpdate(t.Row, t.Column, -20000);
			}
			else
			{
				GraphUpdate(t.Row, t.Column, 20000);
			}
		}
		AstarPath.active.FlushGraphUpdates();
		_currentSystem.EndBulkEdit();
	}

	//Paint the mouse tip
	public void Paint(Vector3 worldPoint)
	{
		if (_currentBrush != null)
		{
			TileIndex index = _currentSystem.ClosestTileIndexFromWorld(worldPoint);
			//1.Each time, the mouse will paint a tile
			if (_painted != index && StructureGrid.Instance.GetOccupied(index.row, index.column) == false)
			{
				_painted = index;
				var userTile = new UserTile();
				userTile.MapId = 1;
				userTile.Row = index.row;
				userTile.Column = index.column;
				if (_currentSystem.GetTile(index) != null)
				{
					// Array.IndexOf gives -1 for an unlisted brush; an empty cell keeps the
					// default type.
					userTile.TileTypeId = Array.IndexOf(brushs, _currentSystem.GetTile(index).brush) + 1;
				}

				// The undo entry holds the prior tile and is pushed before painting; it applies
				// the painted tile's penalty with the opposite sign.
				int paintedTypeId = _currentTileTypeId;
				UndoRedoManager.Instance.Push((t) =>
				  {	//Undo method
					var brush = t.TileTypeId > 0 ? brushs[t.TileTypeId - 1] : null;
					if (brush != null)
					{
						brush.Paint(_currentSystem, t.Row, t.Column);
					}
					else
					{
						_currentSystem.EraseTile(t.Row, t.Column);
					}
					if (paintedTypeId == 1)
					{
						GraphUpdate(t.Row, t.Column, 20000);
					}
					else
					{
						GraphUpdate(t.Row, t.Column, -20000);
					}
					AstarPath.active.FlushGraphUpdates();
					_currentSystem.RefreshSurroundingTiles(t.Row, t.Column);

				}, userTile, "PaintTile");

				//2.Paint the tile to the terrain
				TileData tileData = _currentBrush.Paint(_currentSystem, index.row, index.column);
				//3. Paint to the game
				if (tileData != null)
				{

					var paintedTile = new UserTile
					{
					    MapId = 1, 
                        Row = index.row, 
                        Column = index.column, 
                        TileTypeId = _currentTileTypeId, 
                        VariationIndex = tileData.variationIndex,
					};

					// Depends on UserTile equality; a repeat skips the penalty and the event.
					if (!_paintedStack.Contains(paintedTile))
					{
						_paintedStack.Push(paintedTile);

						if (paintedTile.TileTypeId == 1)
						{
							GraphUpdate(paintedTile.Row, paintedTile.Column, -20000);
						}
						else
						{
							GraphUpdate(paintedTile.Row, paintedTile.Column, 20000);
						}
						
						AstarPath.active.FlushGraphUpdates();

						if (onTilePainted != null)
						{
							onTilePainted(this, EventArgs.Empty);
						}
					}

					_currentSystem.RefreshSurroundingTiles(index.row, index.column);

				}
			}
		}
	}

	private void GraphUpdate(int row,int col,int penalty)
	{
		// Queued until the pathfinder can safely change graphs, not run at once.
		AstarPath.RegisterSafeUpdate(delegate ()
		{
			Vector3[] relativeCorners = new Vector3[4];
			relativeCorners[0] = new Vector3(-0.5f, 0, -0.5f);
			relativeCorners[1] = new Vector3(-0.5f, 0, 0.5f);
			relativeCorners[2] = new Vector3(0.5f, 0, 0.5f);
			relativeCorners[3] = new Vector3(0.5f, 0, -0.5f);
			
			GraphUpdateShape shape = new GraphUpdateShape();
			shape.convex = true;
			
			//--calculate the matrix, to transfer the normalize shape to the  selected positon
			Vector3[] worldCorners = new Vector3[relativeCorners.Length];
			Vector3 tileCenter = _currentSystem.WorldPositionFromTileIndex(row, col, true);
			
			//Calculate a matrix consiting of a traslation and a rotation
			Matrix4x4 translationRotation = Matrix4x4.TRS(tileCenter,
				Quaternion.identity,
				_currentSystem.CellSize);
			
			for (int i = 0; i < worldCorners.Length; i++)
			{
				worldCorners[i] = translationRotation.MultiplyPoint3x4(relativeCorners[i]);
			}
			
			shape.points = worldCorners;	//just 4 points not the entire decumented tile.
			Bounds bounds = shape.GetBounds();
			
			// Flat corners give zero-height bounds; height 1 lets nodes on the tile's plane fall
			// inside.
			if (bounds.size.y < 1)
			{
				bounds.size = new Vector3(bounds.size.x, 1, bounds.size.z);
			}
			
			GraphUpdateObject guo = new GraphUpdateObject(bounds);
			guo.shape = shape;
			
			// Only the penalty changes; walkability and physics checks stay as they are.
			guo.modifyWalkability = false;
			guo.addPenalty = penalty;
			guo.updatePhysics = false;
			guo.updateErosion = false;
			guo.resetPenaltyOnPhysics = true;
			AstarPath.active.UpdateGraphs(guo);
		}, true);
	}

	public void Clear()
	{
		_painted = new TileIndex(-1, -1);
		_paintedStack.Clear();
	}

	/// <summary>
	/// A copy, latest painted first, so callers can't alter the stack.
	/// </summary>
	public IList<UserTile> GetPaintedStack()
	{
		return _paintedStack.ToArray();
	}
}
