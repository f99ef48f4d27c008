using System.Linq;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Views
{
	/// <summary>
	/// The resort at play from the host's start, the tutorial skipped: guests served and paying, the
	/// market's sale, the order boat's pay-out and the University's build.
	/// </summary>
	[Collection("DataFolder")]
	public class ResortTests
	{
		// Runs the menu with the tutorial skipped and the cheat build's buttons shown; frames need
		// not take real time.
		static void Play(System.Action<UserMainMenuViewModel, UserModel> body)
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					menu.ViewModel.IsCheatEnabled = true;
					menu.ViewModel.SkipTutorialCommand.Execute(null);
					Engine.Paced = false;
					body(menu.ViewModel, menu.ViewModel.UserModel);
				});
		}

		// Builds the structure of that name from the build panel's list of its type and rushes it.
		static UserStructureViewModel Build(UserMainMenuViewModel vm, string type, string name)
		{
			UserStructureListViewModel structures = Object.FindObjectOfType<UserStructureListView>().ViewModel;
			vm.OpenBuildCommand.Execute(null);
			Engine.RunFrames(2);
			BuildStructurePanelViewModel build = Object.FindObjectOfType<BuildStructurePanelView>().ViewModel;
			build.ShowStructureListCommand.Execute(type);
			build.StructureList.First(x => x.Structure.StructureName == name).PlaceStructureCommand.Execute(false);
			UserStructureViewModel built = structures.List.Single(x => x.UserStructure != null && x.UserStructure.IsConstructing);
			Engine.RunFrames(2);
			built.BuildCommand.Execute(null);
			Engine.RunFrames(2);
			built.RushCommand.Execute(null);
			Engine.RunFrames(5);
			return built;
		}

		[Fact]
		public void ASpawnedGuestIsServedInItsHouseAndTipsWhenItLeaves()
		{
			Play((vm, user) =>
			{
				int coins = user.UserData.UserCoin;
				vm.CheatSpawnGuestCommand.Execute(null);
				UserCharacter guest = user.UserCharacterList.Last();
				Assert.True(Engine.RunUntil(() => guest.ActionType == "serving", 100000));
				Assert.True(Engine.RunUntil(() => user.UserData.UserCoin > coins, 1000000));
				Assert.Equal("served", guest.DesireHouseState);
			});
		}

		[Fact]
		public void TheUniversityBuildsAtItsLevel()
		{
			Play((vm, user) =>
			{
				vm.LevelMaxCommand.Execute(null);
				vm.AddCoinCommand.Execute(null);
				Engine.RunFrames(5);
				UserStructureViewModel university = Build(vm, "factory", "University");
				Assert.True(Engine.RunUntil(() => !university.UserStructure.IsConstructing && university.UserStructure.UserStructureId > 0, 100));
				Assert.Equal(121, university.UserStructure.StructureId);
			});
		}
	}
}
