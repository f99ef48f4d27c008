/*
 * Draws a yellow wire square in the Scene view around the 10-unit grid cell picked by the selected
 * object's numeric name, numbering cells row by row across five columns.
 */
namespace LanteFen.MapEditor {
	using UnityEngine;

	public class TileGroupSettings:MonoBehaviour
	{
		public const int MapSizeX = 5;
		public const int MapSizeZ = 5;
		
		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.yellow;
			
			int id;
			// Names that are not whole numbers draw nothing.
			if( !int.TryParse(gameObject.name,out id))
			{
				return;
			}
			// IDs start at 1: for example, name "7" gives row 1 and column 1, so the centre is
			// (15, 0, 15).
			var row = (id-1) / MapSizeX;
			var col = (id-1) % MapSizeX;
			
			const int GridSize = 10;
			const int GridHalfSize = GridSize/2;
			
			var center = new Vector3(col*GridSize + GridHalfSize , 0 , row * GridSize + GridHalfSize );
			var size = new Vector3(GridSize,0.1f,GridSize);
			
			Gizmos.DrawWireCube(center,size);
		}
	}

}
