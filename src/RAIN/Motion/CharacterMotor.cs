/*
 * A Mecanim motor for RAIN AI that skips all motion updates while the current state on animator
 * layer 0 has one of five tags. Otherwise it updates the kinematic data, sets Mecanim parameters
 * when UseParameter is on, and writes the position and rotation to the body as the root motion
 * settings allow. While the AI moves, it clears the action flags and plays Move.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Serialization;

namespace RAIN.Motion
{
	[RAINSerializableClass]
	public class CharacterMotor : MecanimMotor
	{
		#region for animation setting & check
		int _idleHash = Animator.StringToHash("Idle") ;
		int _happyHash = Animator.StringToHash("Happy") ;
		int _sadHash = Animator.StringToHash("Sad") ;
		int _rejectedHash = Animator.StringToHash("Rejected") ;
		int _servedHash = Animator.StringToHash("Served") ;
		#endregion for animation setting & check
		AnimatorStateInfo _stateInfo ;
		public bool UseParameter = true ;
		
		public override void ApplyMotionTransforms(){
			_stateInfo = UnityAnimator.GetCurrentAnimatorStateInfo(0) ;
			// Compares tags, not state names, so an Animator state must carry one of these tags to
			// freeze motion.
			if( _stateInfo.tagHash==_idleHash || _stateInfo.tagHash==_happyHash || _stateInfo.tagHash==_sadHash || _stateInfo.tagHash==_rejectedHash || _stateInfo.tagHash==_servedHash )
			{return ;}
			
			AI.Kinematic.UpdateTransformData(AI.DeltaTime) ;

			if( UseParameter ) UpdateMecanimParameters();
			
			// Without root motion, the body is placed from the kinematic data; with root motion,
			// only the rotation can be overridden.
			if (!UseRootMotion)
			{
				AI.Body.transform.position = AI.Kinematic.Position;
				AI.Body.transform.rotation = Quaternion.Euler(AI.Kinematic.Orientation);
			}
			else if (OverrideRootMotionRotation)
			{
				AI.Body.transform.rotation = Quaternion.Euler(AI.Kinematic.Orientation);
			}
		}
		
		public override void UpdateAnimation()
		{
			base.UpdateAnimation () ;
			// Any velocity above zero clears the action flags and forces the Move state.
			if( AI.Kinematic.Velocity.sqrMagnitude > 0 && UseParameter )
			{
				UnityAnimator.SetBool("Search",false) ;
				
				UnityAnimator.SetBool("Happy",false) ;
				UnityAnimator.SetBool("Wait",false) ;
				UnityAnimator.SetBool("Search",false) ;
				UnityAnimator.SetBool("Chat",false) ;
				UnityAnimator.SetBool("Exercise",false) ;
				UnityAnimator.SetBool("Dance",false) ;
				UnityAnimator.SetBool("Flirt",false) ;
				UnityAnimator.SetBool("Meditate",false) ;
				UnityAnimator.SetBool("Cheer",false) ;
				
				UnityAnimator.Play("Move") ;
			}
		}
		
	}
}
