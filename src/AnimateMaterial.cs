/*
 * Each frame, sways the main texture offset around (add_x, add_y) with sine waves; a height of 0.1
 * gives a swing of ±0.05 on each axis.
 */
using UnityEngine;

public class AnimateMaterial : MonoBehaviour {
	public float height = 0.1f;
	public float scrollSpeedx = 0.5f;
	public float scrollSpeedy = 0.5f;
	public float add_x = 0.1f;
	public float add_y = 0.1f;
	// Update is called once per frame
	void Update () {
		float offset_x = add_x+ Mathf.Sin (Time.time*scrollSpeedx)*height/2;
		float offset_y = add_y+ Mathf.Sin (Time.time*scrollSpeedy)*height/2;
		renderer.material.SetTextureOffset("_MainTex",new Vector2(offset_x,offset_y));
	}
}
