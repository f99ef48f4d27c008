using UnityEngine;
using RAIN.Serialization;

namespace RAIN.Navigation
{
	/// <summary>
	/// Navigator that leaves path finding to the AstarAI under the body; views switch it on and
	/// off through pathFinder and set its TargetPosition.
	/// </summary>
	[RAINSerializableClass]
	public class AstarNavigator : RAINNavigator
	{
		public AstarAI pathFinder;

		public override void BodyInit()
		{
			base.BodyInit();

			if (pathFinder == null && AI.Body != null)
			{
				pathFinder = AI.Body.GetComponentInChildren<AstarAI>();
			}
		}
	}
}
