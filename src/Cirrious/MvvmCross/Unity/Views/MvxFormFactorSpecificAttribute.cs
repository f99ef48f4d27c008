/*
 * Class attribute for conventional registration whose condition holds only when the resolved
 * platform properties report the targeted form factor.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.Unity.Platform;

namespace Cirrious.MvvmCross.Unity.Views
{
	[AttributeUsage (AttributeTargets.Class)]
	public class MvxFormFactorSpecificAttribute : MvxConditionalConventionalAttribute
	{
		public MvxFormFactorSpecificAttribute (MvxUnityFormFactor target)
		{
			Target = target;
		}

		public MvxUnityFormFactor Target { get; private set; }

		public override bool IsConditionSatisfied {
			get {
				// Resolved on every read, so platform properties must be registered before the
				// condition is checked.
				var device = Mvx.Resolve<IMvxUnityPlatformProperties> ();
				return device.FormFactor == Target;
			}
		}
	}
}
