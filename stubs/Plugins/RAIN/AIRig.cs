// Stand-in for RAIN's AIRig (RAIN.Core): the component that holds an AI and runs it each frame (think, then act).
using UnityEngine;

namespace RAIN.Core
{
	public class AIRig : MonoBehaviour
	{
		// Each rig, a copy too, gets an AI of its own: a copy (Instantiate) holds the AI it was
		// copied from and makes its own from it, as Unity deserializes a rig's AI.
		[System.NonSerialized]
		private AI _ai;
		private AI _serializedAI;

		// While false the rig leaves its AI alone; whoever turned it off drives it.
		public bool UseUnityMessages = true;

		public AI AI
		{
			get
			{
				if (_ai == null)
					_serializedAI = _ai = _serializedAI != null ? _serializedAI.Copy() : new AI();
				return _ai;
			}
		}

		public void Awake()
		{
			if (AI.Body == null)
				AI.Body = transform.parent != null ? transform.parent.gameObject : gameObject;
			AI.AIInit();
		}

		public void Start()
		{
			if (UseUnityMessages)
				AI.BodyInit();
		}

		public void Update()
		{
			if (!UseUnityMessages)
				return;
			AI.UpdateTime(Time.deltaTime);
			AI.Think();
			AI.Act();
		}
	}
}
