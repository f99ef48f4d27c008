/*
 * Plays one of four idle variations picked at random through the Mecanim animator.
 */
using UnityEngine;
using System;
using RAIN.Action;
using RAIN.Core;
using RAIN.Navigation;
using RAIN.Motion;
using Cirrious.CrossCore;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Models;

namespace LanteFen.AI.Actions
{
	[RAINAction("RandomIdleAction")]
	public class RandomIdleAction : RAINAction
	{
		
		public RandomIdleAction()
		{
		}
		
		public override ActionResult Execute(RAIN.Core.AI ai)
		{
			// The integer Range excludes its upper bound, so the value is 0 to 3. The float is set
			// before the trigger fires.
			int randomIdle = UnityEngine.Random.Range(0, 4);

			((ai.Motor as MecanimMotor).UnityAnimator).SetFloat("Random", (float)randomIdle);
			((ai.Motor as MecanimMotor).UnityAnimator).SetTrigger("Idle");
			
			return ActionResult.SUCCESS;
		}
	}
}
