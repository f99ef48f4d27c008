using LanteFen.AI.Actions;
using RAIN.Core;
using RAIN.Minds;
using UnityEngine;
using Xunit;

namespace Tests.Plugins
{
	public class RainActionTests
	{
		// The game's GetSpotPositionAction, run by an AIRig over engine frames, publishes the
		// position of the harness spot the character holds.
		[Fact]
		public void GetSpotPositionActionPublishesTheHarnessSpot()
		{
			Engine.Reset();
			var structure = new GameObject("Structure");
			structure.transform.position = new Vector3(3f, 0f, 4f);
			Harness harness = structure.AddComponent<Harness>();

			var body = new GameObject("Guest");
			var aiObject = new GameObject("GuestAI");
			aiObject.transform.parent = body.transform;
			AIRig rig = aiObject.AddComponent<AIRig>();
			((BasicMind)rig.AI.Mind).SetBehavior(new GetSpotPositionAction());
			rig.AI.WorkingMemory.SetItem("target_harness", harness);
			rig.AI.WorkingMemory.SetItem("target_harness_spot", 0);

			Engine.RunFrames(2);

			Assert.Same(body, rig.AI.Body);
			Assert.Equal(new Vector3(3f, 0f, 5f), rig.AI.WorkingMemory.GetItem<Vector3>("spot_position"));
		}
	}
}
