/*
 * Scrolls a UI texture's UV rectangle each frame, swaying it by a sine of elapsed time in State 1
 * and sliding it steadily in State 2. Any other State leaves it still.
 */
using UnityEngine;

public class OrderBoatWaterAnimator : MonoBehaviour {
		public UITexture ScrollTexture;
		public float IdleSpeed;
		public float MovingSpeed;
		public int State;

		private float XAcc=0;

		private void Start () {
		}
		
		private void Update () 
		{
				if(ScrollTexture!=null)
				{
					float sp=Time.deltaTime;
					XAcc += sp;
					var w=ScrollTexture.uvRect;

					switch(State)
					{
					case 1:
						w.x+=Mathf.Sin(XAcc)*IdleSpeed;
						break;
					case 2:
						w.x+=sp*MovingSpeed;
						break;
					}

					ScrollTexture.uvRect = w;
				}
        }
}
