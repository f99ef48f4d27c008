using System.Linq;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using LanteFen.Views.UserInterfaces;
using Tests.Start;
using Tests.Views;
using UnityEngine;
using Xunit;

namespace Tests.Models
{
	/// <summary>
	/// A new player's save from the host's start: the tutorial from the story intro to its end, taps
	/// on the structures of the save and on one just built, and a finished quest's closing dialog.
	/// </summary>
	[Collection("DataFolder")]
	public class TutorialTests
	{
		static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		// Frames a player waits for the camera's flight to the tutorial's spot: it eases a sixth of
		// the way there each frame.
		const int CameraFlight = 90;

		// Frames a player takes to read a dialog or to look where the camera went before touching.
		const int PlayerWait = 30;

		// Clicks the button after a player's wait.
		static void Click(Component button)
		{
			Engine.RunFrames(PlayerWait);
			TouchTests.Click(button);
		}

		// Taps the structure where the screen shows it after a player's wait: a finger goes down only
		// on the screen.
		static void Tap(UserStructure structure)
		{
			Engine.RunFrames(PlayerWait);
			FingerGestures.Tap(TouchTests.ScreenPointOf(structure));
			Assert.True(FingerGestures.Touching);
		}

		// Picks the structure on the build panel once the camera has flown to the tutorial's spot;
		// it starts there on free land with OK enabled, and OK builds it where it started.
		static UserStructure Build(UserMainMenuView menu, string tab, string name, Vector2 spot)
		{
			Engine.RunFrames(PlayerWait);
			UserStructure structure = TouchTests.PreBuild(menu, Find<UserStructureListView>().ViewModel, tab, name, CameraFlight);
			Vector3 start = TouchTests.ControllerOf(structure).transform.position;
			Assert.True(Vector2.Distance(new Vector2(start.x, start.z), spot) <= 1f);
			Assert.True(Find<StructureEditView>().OkButton.isEnabled);
			Click(Find<StructureEditView>().OkButton);
			Assert.True(structure.UserStructureId > 0);
			Assert.Equal(new Vector2(start.x, start.z), new Vector2(structure.PositionX, structure.PositionZ));
			return structure;
		}

		// Taps the structure built, rushes it on its info view and taps it finished.
		static void RushAndTap(UserStructure structure)
		{
			Tap(structure);
			TouchTests.Lift();
			Click(Find<StructureInfoView>().RushButton);
			Tap(structure);
			TouchTests.Lift();
		}

		// Whether the tutorial shows that dialog.
		static System.Func<bool> Shows(UserMainMenuViewModel vm, string dialog)
		{
			return () => vm.TutorialDialog != null && vm.TutorialDialog.TutorialDialogName == dialog;
		}

		[Fact]
		public void TheTutorialRunsFromTheStoryIntroToItsEndAndThenTheMenuButtonsOpenTheirPanels()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					UserMainMenuViewModel vm = menu.ViewModel;
					UserModel user = vm.UserModel;
					Assert.True(vm.ShowStoryIntro);
					Assert.True(user.IsUserTutorialStarted(TutorialId.StoryIntro));

					// The intro's sequence ends the intro; the arrival's boat brings the cutscene.
					Assert.True(Engine.RunUntil(() => user.IsUserTutorialFinished(TutorialId.StoryIntro)
						&& user.IsUserTutorialFinished(TutorialId.StoryIntroYouArrival), 900));
					Assert.False(user.GetUserCharacterByName("You").HiddenByImo);

					// The arrival's dialog, read to its end, ends the story intro.
					Click(Find<DialogPanelView>().ContinueButton);
					Click(Find<DialogPanelView>().ContinueButton);
					Assert.True(Engine.RunUntil(() => user.IsUserTutorialFinished(TutorialId.StoryIntroCheer), 300));
					Assert.True(user.IsUserTutorialStarted(TutorialId.StartTutorial));

					Assert.True(Engine.RunUntil(Shows(vm, "StartTutorial1"), 300));
					for (int i = 2; i <= 4; i++)
					{
						Click(menu.TutorialContinueButton);
						Assert.Equal("StartTutorial" + i, vm.TutorialDialog.TutorialDialogName);
					}
					Assert.False(vm.ShowTutorialContinueButton);

					// A tap on the bush sends the staff to clear it; its XP starts BuildHouse, whose
					// dialogs lead to the build button.
					Engine.Paced = false;
					Tap(user.UserStructureList.Single(x => x.StructureId == 8));
					Assert.True(Engine.RunUntil(() => user.IsUserTutorialStarted(TutorialId.BuildHouse), 30000));
					for (int i = 0; i < 3; i++)
					{
						Click(menu.TutorialContinueButton);
					}
					Assert.Equal("BuildHouseAdd2", vm.TutorialDialog.TutorialDialogName);

					// The Beach Hut built at the tutorial's spot, rushed and tapped, ends BuildHouse.
					UserStructure hut = Build(menu, "house", "Beach Hut", new Vector2(21f, 4.5f));
					Assert.Equal("BuildHouse3", vm.TutorialDialog.TutorialDialogName);
					Tap(hut);
					TouchTests.Lift();
					Click(Find<StructureInfoView>().RushButton);
					Assert.True(Engine.RunUntil(Shows(vm, "BuildHouse4"), 300));
					Tap(hut);

					// The boat's first guest goes into the hut, is served and tips; the second orders a
					// coconut at the Cafe, which the palm grove's search is for.
					Assert.True(Engine.RunUntil(() => user.IsUserTutorialFinished(TutorialId.GuestHouseDesire), 60000));
					Assert.Equal("SecondGuestZoom1", vm.TutorialDialog.TutorialDialogName);
					Click(menu.TutorialContinueButton);
					Assert.Equal("Searching1", vm.TutorialDialog.TutorialDialogName);

					// A tap on the palm grove searches it; its coconut's drop, tapped, ends Searching.
					Tap(user.GetUserStructureOfType("resource"));
					Assert.True(Engine.RunUntil(Shows(vm, "Searching2"), 60000));
					Click(GameObject.Find("PickUpItemButtonPrefab(Clone)").transform);
					Assert.Equal("GuestItemOrderDesire1", vm.TutorialDialog.TutorialDialogName);

					// The guest's order button serves the coconut; the dialogs read on lead to the
					// build button for the Water Fountain.
					UserCharacter guest = user.GetUserCharacterByItemDesire(user.GetItem("Coconut").ItemId);
					Click(UnityEngine.Object.FindObjectsOfType(typeof(GuestView)).Cast<GuestView>().Single(x => x.ViewModel.UserCharacter == guest).ItemOrderButton);
					Assert.True(Engine.RunUntil(Shows(vm, "GuestItemOrderDesire3"), 300));
					for (int i = 0; i < 4; i++)
					{
						Click(menu.TutorialContinueButton);
					}
					Assert.True(user.IsUserTutorialFinished(TutorialId.GuestItemOrderDesire));
					Assert.Equal("BuildRecourceZoom2", vm.TutorialDialog.TutorialDialogName);

					// The Water Fountain built on the panel's resource tab at the tutorial's spot; the
					// camera then shows the save's other resource beside it, where it is rushed and
					// tapped.
					UserStructure fountain = Build(menu, null, "Water Fountain", new Vector2(12f, 2f));
					RushAndTap(fountain);
					Assert.True(Engine.RunUntil(() => fountain.ProcessType == "none", 300));

					// The second arrival's guest orders Ice at the Cafe; its order button ends
					// BuildRecource, and the crafting tutorial opens the Cafe's panel.
					int ice = user.GetItem("Ice").ItemId;
					Assert.True(Engine.RunUntil(() => user.GetUserCharacterByItemDesire(ice) != null, 3000));
					UserCharacter iceGuest = user.GetUserCharacterByItemDesire(ice);
					System.Func<UIButton> orderButton = () => UnityEngine.Object.FindObjectsOfType(typeof(GuestView)).Cast<GuestView>().Single(x => x.ViewModel.UserCharacter == iceGuest).ItemOrderButton;
					Engine.RunFrames(60);
					Click(orderButton());
					Assert.True(Engine.RunUntil(Shows(vm, "FactoryCrafting1"), 60));
					Click(menu.TutorialContinueButton);
					Assert.True(Engine.RunUntil(Shows(vm, "FactoryCrafting2"), 300));

					// Ice picked, crafted and rushed; the Cafe's Ice collected is served to the guest.
					FactoryPanelView cafe = Find<FactoryPanelView>();
					Click(UnityEngine.Object.FindObjectsOfType(typeof(ItemCraftRecipeView)).Cast<ItemCraftRecipeView>().First(x => x.ViewModel != null && x.ViewModel.Item.ItemId == ice).CraftItemButton);
					Click(cafe.CraftButton);
					Engine.RunFrames(PlayerWait);
					Assert.Equal("FactoryCrafting4", vm.TutorialDialog.TutorialDialogName);
					Click(cafe.FactorySlotRushButton);
					Assert.True(Engine.RunUntil(Shows(vm, "FactoryCrafting5"), 120));
					Click(menu.TutorialContinueButton);
					Assert.True(Engine.RunUntil(Shows(vm, "FactoryCrafting6"), 120));
					Click(menu.TutorialContinueButton);
					Assert.True(Engine.RunUntil(() => user.GetUserItem(ice) != null && user.GetUserItem(ice).Quantity > 0, 300));
					Click(orderButton());
					Assert.True(Engine.RunUntil(() => user.IsUserTutorialFinished(TutorialId.FactoryCrafting), 300));
					Assert.True(user.IsUserTutorialStarted(TutorialId.BuildFactory));

					// The arrivals are over, so the next boat brings no dialog over the factory's. The
					// Ice Cream Parlor built on the panel's factory tab, rushed and tapped.
					Engine.RunFrames(600);
					Assert.Equal("BuildFactory1", vm.TutorialDialog.TutorialDialogName);
					Click(menu.TutorialContinueButton);
					UserStructure parlor = Build(menu, null, "Ice Cream Parlor", new Vector2(8f, 8f));
					RushAndTap(parlor);
					Assert.True(Engine.RunUntil(() => user.IsUserTutorialFinished(TutorialId.BuildFactory), 300));
					Assert.Equal("FacilityEvent1", vm.TutorialDialog.TutorialDialogName);

					// The Jacuzzi's party started from its panel, rushed and collected ends the last.
					UserStructure jacuzzi = user.GetUserStructureByName("Jacuzzi");
					Tap(jacuzzi);
					TouchTests.Lift();
					Click(UnityEngine.Object.FindObjectsOfType(typeof(FacilityEventElementView)).Cast<FacilityEventElementView>().Single(x => x.ViewModel != null).ActiveButton);
					Assert.True(Engine.RunUntil(Shows(vm, "FacilityEvent2"), 60));
					Click(menu.TutorialContinueButton);
					Tap(jacuzzi);
					TouchTests.Lift();
					Assert.Equal("FacilityEvent4", vm.TutorialDialog.TutorialDialogName);
					Click(Find<StructureInfoView>().RushButton);
					Assert.True(Engine.RunUntil(Shows(vm, "FacilityEvent5"), 60));
					Tap(jacuzzi);
					TouchTests.Lift();
					Assert.True(user.IsUserTutorialFinished(TutorialId.StartEventTutorial));
					Assert.True(user.IsTutorialEnded());
					Assert.Null(vm.TutorialDialog);
					Assert.True(vm.ShowStorageButton && vm.ShowZoomButton);
					Assert.Equal("started", user.GetUserQuest(1).State);

					vm.IsCheatEnabled = true;
					int coins = user.UserData.UserCoin;
					vm.AddCoinCommand.Execute(null);
					Assert.True(user.UserData.UserCoin > coins);

					vm.OpenStorageCommand.Execute(null);
					Find<StoragePanelView>().ViewModel.CloseCommand.Execute(null);
					vm.ShowSettingPanelCommand.Execute(null);
					Find<SettingPanelView>().ViewModel.CloseCommand.Execute(null);
					Engine.RunFrames(10);
					vm.OpenOrderBoardCommand.Execute(null);
					Assert.NotNull(Find<OrderBoardPanelView>().ViewModel.PanelAnimation);
					Find<OrderBoardPanelView>().ViewModel.CloseCommand.Execute(null);
					Engine.RunFrames(10);
					vm.OpenBuildCommand.Execute(null);
					Assert.NotNull(Find<BuildStructurePanelView>());
				});
		}

		[Fact]
		public void EachStructureOfTheNewSaveAndOneJustBuiltAnswerATapAndAFinishedBuildCompletesOnIt()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					UserMainMenuViewModel vm = menu.ViewModel;
					UserModel user = vm.UserModel;
					Assert.True(Engine.RunUntil(() => Find<UserStructureListView>() != null, 100));
					UserStructureListViewModel structures = Find<UserStructureListView>().ViewModel;
					foreach (UserStructureViewModel structure in structures.List.ToList())
					{
						structure.StructureClickCommand.Execute(null);
					}

					vm.SkipAllQuestTutorialCommand.Execute(null);
					Assert.True(user.IsTutorialEnded());
					// The Jacuzzi's tap opened its event panel, which closes once the tutorial is over.
					Engine.RunFrames(30);
					UICamera.Notify(Find<FacilityEventPanelView>().CloseCollider, "OnClick", null);
					Assert.True(Engine.RunUntil(() => Find<FacilityEventPanelView>() == null, 100));

					vm.OpenBuildCommand.Execute(null);
					Engine.RunFrames(2);
					Find<BuildStructurePanelView>().ViewModel.StructureList.First(x => x.Structure.StructureName == "Beach Hut").PlaceStructureCommand.Execute(false);
					UserStructureViewModel built = structures.List.Single(x => x.UserStructure != null && x.UserStructure.IsConstructing);
					Engine.RunFrames(2);
					built.BuildCommand.Execute(null);
					Engine.RunFrames(2);
					built.RushCommand.Execute(null);
					Assert.Equal("build", built.UserStructure.ProcessType);
					built.StructureClickCommand.Execute(null);
					Assert.Equal("none", built.UserStructure.ProcessType);
					Assert.Equal(1, user.GetUserStructureCount(built.UserStructure.StructureId));

					foreach (UserStructureViewModel structure in structures.List.ToList())
					{
						structure.StructureClickCommand.Execute(null);
						Engine.RunFrames(2);
					}
				});
		}

		// The story intro's arrival dialog read, the rest of the tutorial is skipped with the cheat
		// build's buttons shown.
		static void SkipAfterTheArrival(UserMainMenuViewModel vm)
		{
			Assert.True(Engine.RunUntil(() => vm.UserModel.IsUserTutorialFinished(TutorialId.StoryIntroYouArrival), 900));
			Find<DialogPanelView>().ViewModel.GoCommand.Execute(null);
			Find<DialogPanelView>().ViewModel.GoCommand.Execute(null);
			vm.IsCheatEnabled = true;
			vm.SkipAllQuestTutorialCommand.Execute(null);
		}

		[Fact]
		public void AFinishedQuestsClosingDialogOpensOnceAndItsRewardIsPaidOnce()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					UserMainMenuViewModel vm = menu.ViewModel;
					UserModel user = vm.UserModel;
					SkipAfterTheArrival(vm);
					int coins = user.UserData.UserCoin, gems = user.UserData.UserGem;
					// Level 2 starts the first quest (50 coins); its reward taken, the second starts.
					vm.AddXpCommand.Execute(null);
					vm.AddXpCommand.Execute(null);
					vm.CheatQuestCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => Find<QuestRewardPanelView>() != null, 300));
					Engine.RunFrames(30);
					UICamera.Notify(Find<QuestRewardPanelView>().DoneButton.gameObject, "OnClick", null);
					Assert.True(Engine.RunUntil(() => user.GetUserQuest(2) != null, 300));

					// The second quest's closing dialog stays the only one while it is up.
					vm.CheatQuestCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => Find<DialogPanelView>() != null, 300));
					Engine.RunFrames(300);
					Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(DialogPanelView)));
					UICamera.Notify(Find<DialogPanelView>().ContinueButton.gameObject, "OnClick", null);
					Assert.True(Engine.RunUntil(() => Find<QuestRewardPanelView>() != null, 300));
					Engine.RunFrames(30);
					UICamera.Notify(Find<QuestRewardPanelView>().DoneButton.gameObject, "OnClick", null);
					Assert.True(Engine.RunUntil(() => user.UserData.UserCoin > coins + 50, 300));
					Engine.RunFrames(300);
					Assert.Equal(coins + 50 + 100, user.UserData.UserCoin);
					Assert.Equal(gems + 1, user.UserData.UserGem);
					Assert.Null(Find<DialogPanelView>());
				});
		}

		[Fact]
		public void TheZoomButtonZoomsOutAndInWhileAQuestWithAnOpeningRuns()
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					UserMainMenuViewModel vm = menu.ViewModel;
					UserModel user = vm.UserModel;
					SkipAfterTheArrival(vm);
					// Level 2 starts the first quest, whose start dialog waits in the quest list.
					vm.AddXpCommand.Execute(null);
					vm.AddXpCommand.Execute(null);
					Assert.True(Engine.RunUntil(() => user.GetUserQuest(1) != null, 300));
					Assert.True(Engine.RunUntil(() => Find<DailyBonusPanelView>() != null, 300));
					TouchTests.Click(Find<DailyBonusPanelView>().CollectButton);
					Assert.True(Engine.RunUntil(() => Find<LevelUpPanelView>() != null, 300));
					TouchTests.Click(Find<LevelUpPanelView>().DoneButton);
					Assert.True(Engine.RunUntil(() => !user.UserData.IsUIPanelOpened, 300));
					Engine.RunFrames(120);
					TouchTests.Click(menu.ZoomButton);
					Assert.True(vm.IsCameraZoomed);
					Engine.RunFrames(30);
					TouchTests.Click(menu.ZoomButton);
					Assert.False(vm.IsCameraZoomed);
					Assert.Equal("started", user.GetUserQuest(1).State);

					// The quest list still offers the new quest's start dialog.
					TouchTests.Click(menu.NewQuestButton);
					Assert.True(Engine.RunUntil(() => Find<QuestElementView>() != null, 100));
					Engine.RunFrames(30);
					TouchTests.Click(Find<QuestElementView>().GoButton);
					Assert.True(Engine.RunUntil(() => Find<DialogPanelView>() != null, 100));
					Assert.Equal(1, Find<DialogPanelView>().ViewModel.DialogGroup.DialogGroupId);
				});
		}
	}
}
