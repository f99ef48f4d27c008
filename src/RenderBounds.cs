/*
 * Draws a box's twelve edges as translucent green lines after the camera renders, using corners
 * from a CalculateBounds source. DrawBox switches drawing on or off and stores that source. The
 * shared line material is built once, on the first draw.
 */
using UnityEngine;

public class RenderBounds : MonoBehaviour
{
	private static Material lineMaterial;
	CalculateBounds calculateBounds = null;
	bool display =false;


	static void CreateLineMaterial () {
		if( !lineMaterial ) {
			lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
				"SubShader { Pass { " +
				"    Blend SrcAlpha OneMinusSrcAlpha " +
				"    ZWrite Off Cull Off Fog { Mode Off } " +
				"    BindChannels {" +
				"     Bind \"vertex\", vertex Bind \"color\", color }" +
				"} } }");
			// The flags keep the runtime-built material and shader out of the hierarchy and out of
			// saved scenes.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	void OnPostRender () {
		if (!display) return ;
		// Nothing is drawn until DrawBox has supplied a source.
		if (calculateBounds == null )return ;

		Vector3[] corners = calculateBounds.Corners;
		if (corners == null ) return ;
		if (corners.Length== 0 ) return ;

		CreateLineMaterial();
		lineMaterial.SetPass( 0 );
		GL.Color (  new Color( 0,1,0,0.5f) );
		GL.Begin(GL.LINES);
		// Corners 0 to 3 form one face and corners 4 to 7 the opposite face, with id+4 facing id.
		// Each pass draws an edge of each face plus the edge joining them; at id 3, the index
		// wraps to 0 and 4.
		for(int id=0;id < 4 ; ++id )
		{
			GL.Vertex3( corners[id].x , corners[id].y ,corners[id].z );
			int n = (id+1)%4;
			GL.Vertex3( corners[n].x , corners[n].y ,corners[n].z );

			n= id+4;
			GL.Vertex3( corners[id].x , corners[id].y ,corners[id].z );
			GL.Vertex3( corners[n].x , corners[n].y ,corners[n].z );

			GL.Vertex3( corners[n].x , corners[n].y ,corners[n].z );
			n =4+( id+1)%4;
			GL.Vertex3( corners[n].x , corners[n].y ,corners[n].z );
		}

		GL.End();
	}

	public void DrawBox( CalculateBounds scr)
	{
		// Each call flips display, so calling twice hides the box again.
		display =! display;
		calculateBounds = scr;

	}
}
