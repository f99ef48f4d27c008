/*
 * Lowers a UI texture's UV x offset by Speed per second, so the pattern scrolls.
 */
using UnityEngine;

public class ProgressScroller : MonoBehaviour {
		public UITexture ScrollTexture;
		public float Speed;

		private void Start () {
		}
		
		private void Update () 
		{
				if(ScrollTexture!=null)
				{
					float sp=Time.deltaTime;
					var w=ScrollTexture.uvRect;

					w.x-=sp*Speed;

					ScrollTexture.uvRect = w;
				}
        }
}
