/*
 * Blinks the Light object's material in bursts while this component is enabled. The coroutine
 * starts on enable and stops on disable.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Caravan effect.
/// 외관 이펙트
/// 경광등이 일정 간격마다 깜빡입니다.
/// 경광등 +Light
/// </summary>
public class CaravanEffect 
: MonoBehaviour 
{
		public GameObject Light ;
		

		void OnEnable( )
		{
				StartCoroutine( BlinkLight( ) ) ;
		}
		
		void OnDisable( )
		{
				StopAllCoroutines( ) ;
		}
		
		
		IEnumerator BlinkLight()
		{
				if( Light == null ) { yield break; }
				
				MeshRenderer lightMat = Light.GetComponent<MeshRenderer>( ) ;
				if( lightMat == null ){ yield break; }
				
				float period = 0f ;
				int flashTime =1 ;
				while(true)
				{
						for( int i = 0; i < flashTime; i++ )
						{
								// Changes sharedMaterial, so every renderer that uses this
								// material blinks too.
								lightMat.sharedMaterial.color = Color.grey ;
								yield return new WaitForSeconds(0.2f);
								lightMat.sharedMaterial.color = Color.white ;
								yield return new WaitForSeconds(0.2f);			
						}
						
						// The integer Range leaves out its maximum, which gives 1 to 3 flashes;
						// the pause between bursts is 2 to 4 seconds.
						flashTime = Random.Range( 1, 4 ) ;
						period = Random.Range( 2f, 4f ) ;
						yield return new WaitForSeconds(period);
				}				
		}
		

}
