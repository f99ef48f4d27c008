// Stand-in for RAIN AI (RAIN.Core): the AI an AIRig carries, with its body, memory, mind, motor, navigator and kinematic state.
using UnityEngine;
using RAIN.Memory;
using RAIN.Minds;
using RAIN.Motion;
using RAIN.Navigation;

namespace RAIN.Core
{
	public class AI
	{
		private GameObject _body;
		private RAINMind _mind;
		private RAINMotor _motor;
		private RAINNavigator _navigator;

		public RAINMemory WorkingMemory { get; set; }

		// A new body hands its transform to the kinematic state at once.
		public GameObject Body
		{
			get { return _body; }
			set
			{
				bool changed = value != _body;
				_body = value;
				if (changed && value != null) BodyInit();
			}
		}

		// A part set on the AI is handed the AI at once.
		public RAINMind Mind
		{
			get { return _mind; }
			set { _mind = value; if (value != null) value.AIInit(this); }
		}

		public RAINMotor Motor
		{
			get { return _motor; }
			set { _motor = value; if (value != null) value.AIInit(this); }
		}

		public RAINNavigator Navigator
		{
			get { return _navigator; }
			set { _navigator = value; if (value != null) value.AIInit(this); }
		}
		public Kinematic Kinematic { get; private set; }
		public float DeltaTime { get; private set; }

		public AI()
		{
			WorkingMemory = new BasicMemory();
			Mind = new BasicMind();
			Kinematic = new Kinematic();
		}

		// A copy as a copied rig deserializes it: its own memory, mind, motor and navigator, set up
		// alike, with no body.
		internal AI Copy()
		{
			AI copy = new AI();
			copy.WorkingMemory = WorkingMemory.Copy();
			copy.Mind = Mind == null ? null : Mind.Copy();
			copy.Motor = Motor == null ? null : Motor.Copy();
			copy.Navigator = Navigator == null ? null : Navigator.Copy();
			return copy;
		}

		// Hands this AI to each of its parts.
		public void AIInit()
		{
			if (Mind != null) Mind.AIInit(this);
			if (Motor != null) Motor.AIInit(this);
			if (Navigator != null) Navigator.AIInit(this);
		}

		// Takes the kinematic state from the body's transform.
		public void BodyInit()
		{
			if (Body != null)
			{
				Kinematic.Position = Body.transform.position;
				Kinematic.Orientation = Body.transform.eulerAngles;
				Kinematic.Velocity = Vector3.zero;
			}
			if (Motor != null) Motor.BodyInit();
			if (Navigator != null) Navigator.BodyInit();
		}

		public void UpdateTime(float deltaTime)
		{
			DeltaTime = deltaTime;
		}

		public void Think()
		{
			if (Mind != null && Body != null)
				Mind.Think();
		}

		public void Act()
		{
			if (Motor != null && Body != null)
			{
				Motor.UpdateAnimation();
				Motor.ApplyMotionTransforms();
			}
		}
	}

	public class Kinematic
	{
		public Vector3 Position { get; set; }
		public Vector3 Orientation { get; set; }
		public Vector3 Velocity { get; set; }

		public void UpdateTransformData(float deltaTime)
		{
			Position += Velocity * deltaTime;
		}
	}
}
