using LanteFen.AI.Actions;
using RAIN.Core;
using RAIN.Minds;
using RAIN.Motion;
using UnityEngine;
using Xunit;

namespace Tests.Plugins
{
	public class RainActionTests
	{
		// The game's GetSpotPositionAction and TeleportToSpotAction, run in turn by an AIRig over
		// engine frames, bring the character's body to the first spot of the harness it holds.
		[Fact]
		public void SpotActionsBringTheBodyToTheHarnessSpot()
		{
			Engine.Reset();
			var structure = new GameObject("Structure");
			structure.transform.position = new Vector3(3f, 0f, 4f);
			Harness harness = structure.AddComponent<Harness>();

			var body = new GameObject("Guest");
			var aiObject = new GameObject("GuestAI");
			aiObject.transform.parent = body.transform;
			AIRig rig = aiObject.AddComponent<AIRig>();
			rig.AI.Motor = new MecanimMotor();
			((BasicMind)rig.AI.Mind).SetBehavior(new GetSpotPositionAction(), new TeleportToSpotAction());
			rig.AI.WorkingMemory.SetItem("target_harness", harness);
			rig.AI.WorkingMemory.SetItem("target_harness_spot", 0);

			Engine.RunFrames(3);

			Vector3 spot = new Vector3(3f, 0f, 5f);
			Assert.Same(body, rig.AI.Body);
			Assert.Equal(spot, rig.AI.WorkingMemory.GetItem<Vector3>("spot_position"));
			Assert.Equal(spot, body.transform.position);
		}
	}
}
