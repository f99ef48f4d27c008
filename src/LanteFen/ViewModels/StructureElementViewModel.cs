/*
 * View model for one structure element; it adds nothing to its base class.
 */
namespace LanteFen.ViewModels
{
    public class StructureElementViewModel : BaseStructureElementViewModel
    {
        public StructureElementViewModel()
        {
        }
    }
}
