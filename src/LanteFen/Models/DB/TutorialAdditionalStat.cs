/*
 * Extra tutorial stats with explicit numbers in two blocks, 601–605 and 1301–1303, so casting from
 * ints requires these exact values.
 */
namespace LanteFen.Models.DB
{
	public enum TutorialAdditionalStat
	{
		OpenStructurePanel = 601,
		DragStructureOut = 602,
		BuildStructure = 603,
		RushBuildStructure = 604,
		ConfirmBuildStructureComplete = 605,

		BuildResource1 = 1301,
		BuildResource2 = 1302,
		BuildResource3 = 1303
	}
}
