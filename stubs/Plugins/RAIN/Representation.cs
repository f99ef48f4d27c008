// Stand-in for RAIN's expressions (RAIN.Representation): an action parameter as the behaviour tree gives it.
namespace RAIN.Representation
{
	public class Expression
	{
		public string ExpressionAsEntered { get; set; }
	}
}
