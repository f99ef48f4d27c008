// Stand-in for RAIN's navigators (RAIN.Navigation): the base a custom navigator derives from.
namespace RAIN.Navigation
{
	public abstract class RAINNavigator
	{
		public RAIN.Core.AI AI { get; private set; }

		public virtual void AIInit(RAIN.Core.AI ai)
		{
			AI = ai;
		}

		public virtual void BodyInit()
		{
		}

		// A copy with the same settings, for a copied rig.
		internal RAINNavigator Copy()
		{
			return (RAINNavigator)MemberwiseClone();
		}
	}
}
