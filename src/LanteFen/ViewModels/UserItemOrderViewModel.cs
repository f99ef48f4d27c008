/*
 * Order view model that adds nothing to its base class.
 */
namespace LanteFen.ViewModels
{
	public class UserItemOrderViewModel : BaseUserItemOrderViewModel
	{
		public UserItemOrderViewModel () : base()
		{
		}
	}
}
