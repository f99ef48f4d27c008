/*
 * Keeps a placeable structure snapped to a StructureGrid's GFGrid, lets a single finger drag it
 * over the "Grid" physics layer, and tracks whether its footprint can be placed. Align snaps the
 * position and then sets the grid-space height from offsetY; CheckIntersect asks the StructureGrid
 * about occupied cells and tile types and raises onIntersectChanged only when the answer flips.
 * Register and Unregister mark or clear the footprint in the grid, and SaveLastTransform and
 * RestoreFromLastTransform keep a snapshot to undo a move.
 */
using UnityEngine;
using System;

public class StructureController : MonoBehaviour
{
	/// <summary>
	/// The finger that began the current drag; updates from other fingers are ignored.
	/// </summary>
	private FingerGestures.Finger draggingFinger;
	
	//transform scale
	public Vector3 scale;
	public float offsetY;  //structure top center relative to structure center
	public StructureGrid structureGrid;
	private Transform _cachedTransform;
	
	public string structureTag = "land";
	public string structureType = string.Empty;
	
	public bool allowDragging = false;
	
	/**
	 * OnIntersectChanged event
	 * */
	private bool _isIntersect = false;
	public event EventHandler onIntersectChanged = null;
	
	[NonSerialized]
	public Vector3 lastPosition;
	[NonSerialized]
	public Vector3 lastRotation;
	[NonSerialized]
	public Vector3 lastScale;
	
	private GFGrid Grid
	{
		get
		{
			return (structureGrid != null) ? structureGrid.Grid : null;
		}
	}
	
	public Transform CachedTransform
	{
		get
		{
			if(_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}
	
	/// <summary>
	/// Tile type ids the footprint must sit on; an unknown structureTag throws, which surfaces from
	/// CheckIntersect.
	/// </summary>
	private int[] TileTypes
	{
		get
		{
			switch(structureTag)
			{
				case "land":
					return new int[]{ 2 };
				case "water":
					return new int[]{ 3 };
				case "both":
					return new int[]{ 2, 3 };
				default:
					throw(new InvalidOperationException("Not supported structure tag " + structureTag));
			}
		}
	}
	
	/// <summary>
	/// Structures of type tile mark cells with 2, everything else with 1.
	/// </summary>
	private int GetOccupiedType(string structureType)
	{
		switch(structureType)
		{
			case "tile":
				return 2;
			default:
				return 1;
		}
	}
	
	public bool Dragging
	{
		get;
		private set;
	}
	
	public bool IsIntersect
	{
		get
		{
			return _isIntersect;
		}
		// Raises onIntersectChanged only when the value flips, not on repeated sets of the same
		// value.
		private set
		{
			if(_isIntersect != value)
			{
				_isIntersect = value;
				
				if(onIntersectChanged != null)
				{
					onIntersectChanged.Invoke(this, EventArgs.Empty);
				}
			}
		}
	}
	
	private void Start()
	{
		// Aligning before the snapshot makes the saved position the snapped one.
		Align();  // put object onto grid when the mode enters
	    SaveLastTransform();
	}
	
	public void Align ()
	{
		CachedTransform.position = Align( CachedTransform.position );
	}
	
	private Vector3 Align( Vector3 targetPosition )
	{
		if(Grid != null)
		{
			targetPosition = Grid.AlignVector3(targetPosition, scale);
			targetPosition = CalculateOffsetY( targetPosition );
		}
		
		return targetPosition;
	}
	
	private Vector3 CalculateOffsetY( Vector3 position )
	{
		// Keeps the snapped x and z but sets the grid height; e.g. offsetY 0.5 and scale.y 2 give
		// grid y 1.
		Vector3 gridPosition = Grid.WorldToGrid(position);
		gridPosition.y = offsetY*scale.y; //offset Y in grid value
		return Grid.GridToWorld(gridPosition);
	}
	
	/// <summary>
	/// Needs structureGrid set. Counts as intersecting when the footprint overlaps occupied cells
	/// or the tile types under it don't match.
	/// </summary>
	public bool CheckIntersect()
	{
		//check if object intersect with other Okkupied cells and the top of land or water
		IsIntersect = structureGrid.CalculateIntersect( CachedTransform.position, scale ) || 
						!structureGrid.MatchTileTypes(CachedTransform.position, scale, TileTypes);
		
		return IsIntersect;
	}
	
	private void OnFingerDrag( DragGesture gesture )
	{
		if(!enabled)
		{
			return;
		}
		
		//if structure controller is not dragable return
		if(!allowDragging)
			return;
		
		if(gesture.Phase == ContinuousGesturePhase.Started)
		{
			Dragging = true;
			draggingFinger = gesture.Fingers[0];
		}
		else if(Dragging)
		{
			if(!object.ReferenceEquals(gesture.Fingers[0], draggingFinger))
			{
				return;
			}
			
			if(gesture.Phase == ContinuousGesturePhase.Updated)
			{
				Ray ray = Camera.main.ScreenPointToRay(draggingFinger.Position);
		    	RaycastHit hit;
				
				Vector3 targetPosition = CachedTransform.position;
		    	// Raycasts from the dragging finger onto the Grid layer up to 1000 units; a miss
		    	// keeps the current position, which is still re-aligned and checked.
		    	if (Physics.Raycast(ray, out hit, 1000, 1 << LayerMask.NameToLayer("Grid")))
		    	{
		        	targetPosition = hit.point;
					targetPosition.y = CachedTransform.position.y;  // keep y
				}
				
				CachedTransform.position = Align( targetPosition );
				CheckIntersect();
			}
			else
			{
				// Any phase other than Updated from the dragging finger ends the drag.
				Dragging = false;
			}
		}
	}
	
	public void Register()
	{
	    // The snapshot is taken before Align runs, so it holds the position as it was.
	    SaveLastTransform();
	    Align ();
	    
		if(structureGrid == null)
		{
			return;
		}
		
		structureGrid.SetOccupied(CachedTransform.position, scale, true, GetOccupiedType(structureType));
	}
	
	public void Unregister()
	{
		Align ();
		
		if(structureGrid == null)
		{
			return;
		}
		
		// Clears the cells at the current snapped position, so this must run while the structure
		// still sits where Register marked it.
		structureGrid.SetOccupied(CachedTransform.position, scale, false, GetOccupiedType(structureType));
	}
	
	private void OnDisable()
	{
		// Ending the drag here keeps a re-enabled controller from resuming with a stale finger.
		if(Dragging)
		{
			Dragging = false;
		}
	}
	
	public void SaveLastTransform()
	{
	    lastPosition = CachedTransform.localPosition;
	    lastRotation = CachedTransform.localEulerAngles;
	    // Takes the scale field, not the transform's localScale.
	    lastScale = scale;
	}
	
	public void RestoreFromLastTransform()
	{
	    CachedTransform.localPosition = lastPosition;
	    CachedTransform.localEulerAngles = lastRotation;
	    scale = lastScale;
	}
}
