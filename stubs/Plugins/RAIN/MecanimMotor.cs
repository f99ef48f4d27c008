// Stand-in for RAIN's MecanimMotor (RAIN.Motion): moves the body from the AI's kinematic state, beside an Animator.
using UnityEngine;

namespace RAIN.Motion
{
	public class MecanimMotor : RAINMotor
	{
		public Animator UnityAnimator;
		public bool UseRootMotion;
		public bool OverrideRootMotionRotation;

		// Parameters are mapped per rig in the editor; a rig without a mapping sets none.
		public virtual void UpdateMecanimParameters()
		{
		}

		public override void ApplyMotionTransforms()
		{
			AI.Kinematic.UpdateTransformData(AI.DeltaTime);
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
	}
}
