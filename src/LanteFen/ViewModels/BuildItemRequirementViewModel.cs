/*
 * Item element view model that adds no members to its base class.
 */
namespace LanteFen.ViewModels
{
    public class BuildItemRequirementViewModel : BaseItemElementViewModel
    {
    }
}
