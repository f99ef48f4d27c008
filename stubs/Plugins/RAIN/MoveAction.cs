// Stand-in for RAIN's built-in move node (RAIN.Action): walks the AI to the position a memory variable holds, along its navigator's path.
using System.Reflection;
using UnityEngine;
using RAIN.Representation;

namespace RAIN.Action
{
	// The target is handed to the navigator's A* walker (pathFinder.TargetPosition) and the AI's
	// kinematic state heads for the walker's next waypoint (pathFinder.TargetPoint) at the motor's
	// Speed until it arrives; the motor moves the body. It fails while the variable is unset or the
	// walker is off (the character is held where it is).
	public class MoveAction : RAINAction
	{
		private const float CloseEnoughDistance = 0.1f;
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public;

		// The name of the memory variable holding the target position.
		public Expression MoveTarget;

		// The walker belongs to the game's navigator, a class the plug-in cannot name, so it is
		// reached by the names the navigator and walker give it, looked up once a start.
		private Behaviour _walker;
		private FieldInfo _targetPosition;
		private PropertyInfo _targetPoint;
		private MethodInfo _reset;

		public override void Start(RAIN.Core.AI ai)
		{
			_walker = null;
			if (ai.Navigator != null)
			{
				FieldInfo pathFinder = ai.Navigator.GetType().GetField("pathFinder", Members);
				_walker = pathFinder == null ? null : pathFinder.GetValue(ai.Navigator) as Behaviour;
			}
			if (_walker != null)
			{
				System.Type walkerType = _walker.GetType();
				_targetPosition = walkerType.GetField("TargetPosition", Members);
				_targetPoint = walkerType.GetProperty("TargetPoint", Members);
				_reset = walkerType.GetMethod("Reset", Members, null, System.Type.EmptyTypes, null);
			}
			base.Start(ai);
		}

		public override ActionResult Execute(RAIN.Core.AI ai)
		{
			string variable = MoveTarget.ExpressionAsEntered;
			if (!ai.WorkingMemory.ItemExists(variable) || _walker == null || !_walker.enabled)
				return ActionResult.FAILURE;
			Vector3 target = ai.WorkingMemory.GetItem<Vector3>(variable);

			Vector3 toTarget = target - ai.Kinematic.Position;
			toTarget.y = 0f;
			if (toTarget.magnitude <= CloseEnoughDistance)
			{
				ai.Kinematic.Velocity = Vector3.zero;
				return ActionResult.SUCCESS;
			}

			// A new target is handed to the walker, which paths again on its next update; until then
			// the AI stands.
			if ((Vector3)_targetPosition.GetValue(_walker) != target)
			{
				_reset.Invoke(_walker, null);
				_targetPosition.SetValue(_walker, target);
				ai.Kinematic.Velocity = Vector3.zero;
				return ActionResult.RUNNING;
			}

			Vector3 toPoint = (Vector3)_targetPoint.GetValue(_walker, null) - ai.Kinematic.Position;
			toPoint.y = 0f;
			if (toPoint.magnitude <= ai.Motor.Speed * ai.DeltaTime && ai.DeltaTime > 0f)
				ai.Kinematic.Velocity = toPoint / ai.DeltaTime;
			else
				ai.Kinematic.Velocity = toPoint.normalized * ai.Motor.Speed;
			if (toPoint.sqrMagnitude > 0f)
				ai.Kinematic.Orientation = new Vector3(0f, Quaternion.LookRotation(toPoint).eulerAngles.y, 0f);
			return ActionResult.RUNNING;
		}

		public override void Stop(RAIN.Core.AI ai)
		{
			ai.Kinematic.Velocity = Vector3.zero;
			base.Stop(ai);
		}
	}
}
