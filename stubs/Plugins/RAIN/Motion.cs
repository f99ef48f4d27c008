// Stand-in for RAIN's motors (RAIN.Motion): what moves an AI's body from its kinematic state.
namespace RAIN.Motion
{
	public abstract class RAINMotor
	{
		public RAIN.Core.AI AI { get; private set; }
		public float Speed { get; set; }
		public float RotationSpeed { get; set; }

		public virtual void AIInit(RAIN.Core.AI ai)
		{
			AI = ai;
		}

		public virtual void BodyInit()
		{
		}

		// A copy with the same settings, for a copied rig.
		internal RAINMotor Copy()
		{
			return (RAINMotor)MemberwiseClone();
		}

		public virtual void UpdateAnimation()
		{
		}

		public virtual void ApplyMotionTransforms()
		{
		}
	}
}
