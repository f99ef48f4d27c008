namespace LanteFen.Models.DB
{
	/// <summary>
	/// Ids are grouped in ranges: 1 to 13 for the main flow, 21 and up for crafting, and 31 for
	/// events.
	/// </summary>
	public enum TutorialId
	{
		None = 0,
		StoryIntro = 1,
		StoryIntroYouArrival = 2,
		StoryIntroCheer = 3,
		StartTutorial = 4,
		RemoveObstacle = 5,
		BuildHouse = 6,
		GuestArrival = 7,
		GuestHouseDesire = 8,
		SecondGuestZoom = 9,
		Searching = 10,
		GuestItemOrderDesire = 11,
		GuestArrival2 = 12,
		BuildRecource = 13,
		StartCraftTutorial = 21,
		FactoryCrafting = 22,
		BuildFactory = 23,
		StartEventTutorial = 31,

		/// <summary>
		/// TutorialEnd has the value 13, the same as BuildRecource, so the two members compare
		/// equal.
		/// </summary>
		TutorialEnd = 13,

		/// <summary>
		/// The last tutorial of the story intro, and of the first factory tutorials.
		/// </summary>
		StoryIntroEnd = 3,
		Tutorial1FactoryEnd = 23
	}
}
