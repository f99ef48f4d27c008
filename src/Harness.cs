/*
 * Manages up to three occupancy spots around an object that other GameObjects claim and release.
 * Every enabled instance sits in the static InstanceList, added in OnEnable and removed in
 * OnDisable. Start clamps MaxSpots and rebuilds the Spots array; FindClosestSpot then picks an
 * index, OccupySpot claims it and VacateSpot releases it. GetSpotPosition maps an index to world
 * space, either from CustomSpots or from an even ring of radius SpotDistance, and OnDrawGizmos
 * draws the spots in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class Harness : MonoBehaviour
{
	public const int MAX_POSSIBLE_SPOTS = 3;
	
	/// <summary>
	/// Shared by all instances; disabling removes an instance, so a disabled Harness is never
	/// listed.
	/// </summary>
	static public List<Harness> InstanceList = new List<Harness>();
	
	Transform _cachedTransform;

    public int UserStructureId = 0;
    public int StructureId;
    public int MaxSpots = MAX_POSSIBLE_SPOTS;
	public int Rating = 0;
	public int Tier = 0;
    public float SpotDistance = 1f;
    public bool RotatesWithObject;
    public bool DisplayVisualization;
    public Color EmptyColor = Color.green;
    public Color OccupiedColor = Color.red;
    public Color EntranceColor = Color.blue;
    public bool SpotVisualizationStackUp;
    public float SpotVisualizationSize = 0.3f;
	public Transform EntranceSpot;
	public RuntimeAnimatorController SpotAnimatorController;
	public bool SpotRotationFix;
	/// <summary>
	/// When this array has any length, FindClosestSpot hands out only slots with an active custom
	/// transform; the default three nulls therefore block every slot until transforms are assigned.
	/// </summary>
	public Transform[] CustomSpots = new Transform[MAX_POSSIBLE_SPOTS];
    public SpotAnimation[] SpotAnimations = new SpotAnimation[MAX_POSSIBLE_SPOTS];
	
    public GameObject[] Spots;
	
	void Awake()
	{
		_cachedTransform = gameObject.transform;
	}
	
	void OnEnable()
	{
		InstanceList.Add(this);
	}
	
	void OnDisable()
	{
		InstanceList.Remove(this);	
	}
	
	void Start()
	{
        // Clamps to 0..3 and discards any serialized Spots contents; e.g. MaxSpots 5 becomes 3.
        MaxSpots = Mathf.Clamp(MaxSpots, 0, MAX_POSSIBLE_SPOTS);
		
		Spots = new GameObject[MaxSpots];
		
		Clear();
	}
	
	void Clear()
	{
        for ( int i = 0; i < Spots.Length; ++i )
		{
			Spots[i] = null;
		}
	}
	
	public bool HasOccupiedSpot()
	{
        for ( int i = 0; i < Spots.Length; ++i )
		{
			if ( Spots[i] != null )
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool HasFreeSpot()
	{
        for ( int i = 0; i < Spots.Length; ++i )
		{
			if ( Spots[i] == null )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Frees every slot holding go, not only the first.
	/// </summary>
	public void VacateSpot( GameObject go )
	{
        for ( int i = 0; i < Spots.Length; ++i )
        {
            if ( Spots[i] == go )
			{
				Spots[i] = null;
			}
		}
	}
	
	public bool HasEntrance()
	{
		return EntranceSpot != null;
	}
	
	/// <summary>
	/// EntranceSpot must be set; check HasEntrance first.
	/// </summary>
	public Vector3 GetEntrancePosition()
	{
		return EntranceSpot.position;
	}
	
	/// <summary>
	/// Returns the slot go already holds if there is one; otherwise the free, allowed slot nearest
	/// to go, with ties going to the lower index because the comparison is strict. With nothing
	/// available, spot is -1 and the result is false. It does not claim the slot; OccupySpot does.
	/// </summary>
	public bool FindClosestSpot( GameObject go, out int spot )
	{
        // Use spot if already occupied by go.
        for ( int i = 0; i < MaxSpots; ++i )
        {
            if ( i >= MAX_POSSIBLE_SPOTS )
            {
                break;
            }

            if ( Spots[i] == go )
            {
                spot = i;
                return true;
            }
        }

		// Collect free spots.
		List<int> freespots = new List<int>();
	
        for ( int i = 0; i < MaxSpots; ++i )
		{
            if ( i >= MAX_POSSIBLE_SPOTS )
            {
                break;
            }

            if ( Spots[i] == null )
            {
                if ( CustomSpots.Length == 0 || ( CustomSpots[i] != null && CustomSpots[i].gameObject.activeSelf == true ) )
                {
                    freespots.Add( i );
                }
			}
		}
		
		// Find nearest to go.
		float maxdist = float.MaxValue;
		int freespot = -1;
        for ( int i = 0; i < freespots.Count; ++i )
		{
			Vector3 sposition = GetSpotPosition( freespots[i] );
			float distance = ( go.transform.position - sposition ).magnitude;
			if ( distance < maxdist )
			{
				maxdist = distance;
				freespot = freespots[i];
			}
		}
		
		spot = freespot;
		
		if ( freespot < 0 )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// True also when go already holds the slot; false when the index is out of range or another
	/// object holds it.
	/// </summary>
	public bool OccupySpot( GameObject go, int spot )
	{
		if ( spot < 0 || spot >= MaxSpots || spot >= MAX_POSSIBLE_SPOTS )
		{
			return false;
		}
		
		if ( Spots[spot] == null )
		{
			Spots[spot] = go;
			return true;
		}
		else if ( Spots[spot] == go )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Out-of-range indices fall back to a point SpotDistance ahead of the object. A custom
	/// transform comes next, whether or not it is active. Otherwise slots are spread evenly on a
	/// ring: with MaxSpots 3, slot 2 sits at 240 degrees. The ring is reached only when MaxSpots is
	/// above zero, so it never divides by zero.
	/// </summary>
	public Vector3 GetSpotPosition( int spot )
	{
        if ( spot < 0 || spot >= MaxSpots || spot >= MAX_POSSIBLE_SPOTS )
		{
            return _cachedTransform.position + _cachedTransform.forward*SpotDistance;
		}

        if ( spot < CustomSpots.Length && CustomSpots[spot] != null )
        {
            return CustomSpots[spot].position;
        }

        float angle = 360.0f/MaxSpots*spot;

		if ( RotatesWithObject )
		{
            angle += _cachedTransform.rotation.eulerAngles.y;
		}

        Quaternion rotation = Quaternion.AngleAxis( angle, Vector3.up );
        Vector3 position = ( _cachedTransform.position + ( rotation*_cachedTransform.forward )*SpotDistance );

        return position;
	}
	
	public void OnDrawGizmos()
	{
		if ( DisplayVisualization == false )
		{
			return;
		}
		
		if ( MaxSpots < 1 )
		{
			return;
		}
		
        for ( int i = 0; i < Spots.Length; ++i )
		{
			if ( i >= MaxSpots )
			{
				break;
			}
			
			if ( Spots[i] == null )
			{
				Gizmos.color = EmptyColor;
			}
			else
			{
				Gizmos.color = OccupiedColor;
			}

            // Grey marks an inactive custom spot, overriding the occupied or empty colour.
            if ( i < CustomSpots.Length && CustomSpots[i] != null && CustomSpots[i].gameObject.activeSelf == false )
            {
                Gizmos.color = Color.grey;
            }
			
			Gizmos.matrix = Matrix4x4.identity;
			
			Vector3 pos = GetSpotPosition( i );
			
			// Stack-up mode ignores the spot's own height and stacks cubes by index at y = i times
			// the size.
			if ( SpotVisualizationStackUp == true )
			{
				Gizmos.DrawWireCube( new Vector3( pos.x, i*SpotVisualizationSize, pos.z ), new Vector3( SpotVisualizationSize, SpotVisualizationSize, SpotVisualizationSize ) );
			}
			else
			{
				Gizmos.DrawWireCube( pos, new Vector3( SpotVisualizationSize, SpotVisualizationSize, SpotVisualizationSize ) );
			}
			
			if ( EntranceSpot != null )
			{
				Gizmos.color = EntranceColor;
				Gizmos.DrawWireCube( EntranceSpot.position, new Vector3( SpotVisualizationSize, SpotVisualizationSize, SpotVisualizationSize ) );;
			}
		}
	}
}
