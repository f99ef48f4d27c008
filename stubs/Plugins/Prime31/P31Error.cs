// Stand-in for Prime31's P31Error (error type of the Prime31 social plug-ins' failure callbacks).
namespace Prime31
{
	public class P31Error
	{
	}
}
