/*
 * Passes a visibility flag to an object.
 */
namespace EvdaFen.MvvmCross.ViewModels
{
	public interface IVisible
	{
		void OnVisible(bool isVisible);
	}
}
