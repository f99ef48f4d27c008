/*
 * Drives the running game through simulated touches and widget clicks to check building, tapping,
 * panning, land buying and editing once the tutorial is skipped. Each test goes through
 * RunAfterTheTutorial, which starts a GameScene, skips the quest tutorials and waits for the
 * structure list view before running its body. The helpers turn world positions into screen points
 * through the main camera, find a structure's controller through its view, pan by dragging and
 * open the build panel. Tests act, poll with Engine.RunUntil or wait fixed frames, and then find
 * views again, since panels are created and destroyed as they open and close.
 */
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
	/// A player's touches on the map (through the touch screen's finger) and clicks on the build and
	/// edit buttons, from the host's start with the tutorial over.
	/// </summary>
	[Collection("DataFolder")]
	public class TouchTests
	{
		/// <summary>
		/// Gives null when no object of that type exists, which is how the tests tell that a panel
		/// has closed.
		/// </summary>
		static T Find<T>() where T : Object
		{
			return Object.FindObjectOfType<T>();
		}

		internal static void Click(Component widget)
		{
			// Sends NGUI's OnClick message straight to the widget's object, so it is sent whether
			// or not the button is enabled, and the taken-tile test relies on that.
			UICamera.Notify(widget.gameObject, "OnClick", null);
		}

		internal static Vector2 ScreenPointOf(Vector3 world)
		{
			// The returned z is the depth in front of the camera; dropping it means a point behind
			// the camera still gives coordinates, so PanTo checks z itself.
			Vector3 point = Camera.main.WorldToScreenPoint(world);
			return new Vector2(point.x, point.y);
		}

		// Where the structure stands on the grid.
		internal static Vector2 ScreenPointOf(UserStructure structure)
		{
			return ScreenPointOf(ControllerOf(structure).transform.position);
		}

		internal static StructureController ControllerOf(UserStructure structure)
		{
			// Single throws unless exactly one StructureView shows this structure, so it must
			// stand on the map once.
			return Object.FindObjectsOfType(typeof(StructureView)).Cast<StructureView>()
				.Single(x => x.ViewModel.UserStructure == structure).GetComponentInChildren<StructureController>();
		}

		// Drags the ground until the point shows in the middle of the screen, as a player pans there.
		internal static void PanTo(Vector3 world)
		{
			Transform pivot = GameObject.FindGameObjectWithTag("CameraPivot").transform;
			Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
			System.Func<bool> shown = () =>
			{
				Vector3 point = Camera.main.WorldToScreenPoint(world);
				// Shown means in front of the camera and inside the middle half of the screen on
				// each axis; on a 1920 by 1080 screen, x must lie between 480 and 1440.
				return point.z > 0f && Mathf.Abs(point.x - middle.x) < middle.x / 2f && Mathf.Abs(point.y - middle.y) < middle.y / 2f;
			};
			// At most ten drags; the assert after the loop fails if the point is still off-centre.
			for (int i = 0; i < 10 && !shown(); i++)
			{
				// The ground follows the finger, so the finger moves away from where the camera goes.
				Vector3 toward = world - pivot.position;
				// Projecting onto the pivot's right and forward axes gives the drag's screen x and
				// y.
				Vector2 move = -new Vector2(Vector3.Dot(toward, pivot.right), Vector3.Dot(toward, pivot.forward));
				// The drag is 40 pixels per world unit, capped at 600, so 5 units give 200 pixels
				// and 20 units give 600; it is centred on the middle of the screen.
				move = move.normalized * Mathf.Min(600f, move.magnitude * 40f);
				FingerGestures.Drag(middle - move / 2f, middle + move / 2f, 0.5f);
				Lift();
			}
			Assert.True(shown());
		}

		// Lifts the finger and lets the camera settle.
		internal static void Lift()
		{
			// Up to 200 frames for the finger to come up, then 60 for the camera, so the next
			// gesture starts from rest.
			Assert.True(Engine.RunUntil(() => !FingerGestures.Touching, 200));
			Engine.RunFrames(60);
		}

		static void RunAfterTheTutorial(System.Action<UserMainMenuView, UserModel, UserStructureListViewModel> body)
		{
			using (var scene = new GameScene())
				scene.RunToMainMenu(menu =>
				{
					menu.ViewModel.SkipAllQuestTutorialCommand.Execute(null);
					// The structure list view appears only after the tutorial skip has taken
					// effect, so the body starts from a settled map.
					Assert.True(Engine.RunUntil(() => Find<UserStructureListView>() != null, 100));
					Engine.RunFrames(10);
					body(menu, menu.ViewModel.UserModel, Find<UserStructureListView>().ViewModel);
				});
		}

		// Opens the build panel with the menu's button, picks the tab and the structure's cell, after
		// waiting that many frames as a player waits for the camera's flight.
		internal static UserStructure PreBuild(UserMainMenuView menu, UserStructureListViewModel structures, string tab, string name, int wait = 0)
		{
			Click(menu.BulidButton);
			Assert.True(Engine.RunUntil(() => Find<BuildStructurePanelView>() != null, 100));
			Engine.RunFrames(2);
			BuildStructurePanelView panel = Find<BuildStructurePanelView>();
			// A null tab keeps whichever tab the panel opens on.
			if (tab != null)
				Click(tab == "house" ? panel.HouseToggle : panel.DecorationToggle);
			// The cell is searched again on each call because the cells may appear only after the
			// panel has opened; cells without a view model are skipped.
			System.Func<BuildStructureElementView> cell = () => Object.FindObjectsOfType(typeof(BuildStructureElementView)).Cast<BuildStructureElementView>()
				.FirstOrDefault(x => x.ViewModel != null && x.ViewModel.Structure.StructureName == name);
			Assert.True(Engine.RunUntil(() => cell() != null, 30));
			Engine.RunFrames(wait);
			Click(cell().StructureButton);
			Engine.RunFrames(60);
			// Single needs exactly one constructing entry, so the picked structure must be the
			// only one in that state.
			return structures.List.Single(x => x.UserStructure != null && x.UserStructure.IsConstructing).UserStructure;
		}

		[Fact]
		public void ANewStructureStartsOnFreeLandAndOkBuildsItThereButNotOnATakenTile()
		{
			RunAfterTheTutorial((menu, user, structures) =>
			{
				Assert.True(menu.BulidButton.gameObject.activeSelf);
				UserStructure hut = null;
				foreach (string[] pick in new[] { new[] { "house", "Beach Hut" }, new[] { "decoration", "Lamp Post" } })
				{
					// Snapshots taken before each build to compare with afterwards.
					int coins = user.UserData.UserCoin, gems = user.UserData.UserGem, count = user.UserStructureList.Count;
					UserStructure built = PreBuild(menu, structures, pick[0], pick[1]);
					StructureEditView edit = Find<StructureEditView>();
					Assert.True(edit.OkButton.isEnabled);
					Vector3 place = ControllerOf(built).transform.position;
					Click(edit.OkButton);
					Engine.RunFrames(5);
					Assert.Equal(count + 1, user.UserStructureList.Count);
					// A positive id shows the build was saved; the refused lamp below keeps -1.
					Assert.True(built.UserStructureId > 0);
					Assert.Equal(new Vector2(place.x, place.z), new Vector2(built.PositionX, built.PositionZ));
					// Either currency may pay, depending on the structure.
					Assert.True(user.UserData.UserCoin < coins || user.UserData.UserGem < gems);
					// Keeps the first pick, the Beach Hut, as the target for the taken-tile drag.
					hut = hut ?? built;
				}

				// A lamp post dragged onto the hut cannot be built there.
				UserStructure lamp = PreBuild(menu, structures, "decoration", "Lamp Post");
				int gemsBefore = user.UserData.UserGem;
				FingerGestures.Drag(ScreenPointOf(lamp), ScreenPointOf(hut), 0.5f);
				Lift();
				StructureEditView editView = Find<StructureEditView>();
				// The lamp over the hut leaves the OK button disabled; clicking it anyway must
				// neither save the lamp nor spend gems.
				Assert.False(editView.OkButton.isEnabled);
				Click(editView.OkButton);
				Engine.RunFrames(5);
				Assert.Equal(-1, lamp.UserStructureId);
				Assert.Equal(gemsBefore, user.UserData.UserGem);
			});
		}

		[Fact]
		public void ATapOnAStructureOpensItsPanelAndADragOnTheGroundPansTheCamera()
		{
			RunAfterTheTutorial((menu, user, structures) =>
			{
				// The structure whose StructureId is 52 is expected to open the order board when
				// tapped.
				FingerGestures.Tap(ScreenPointOf(user.UserStructureList.Single(x => x.StructureId == 52)));
				Assert.True(Engine.RunUntil(() => Find<OrderBoardPanelView>() != null, 30));
				Find<OrderBoardPanelView>().ViewModel.CloseCommand.Execute(null);
				Engine.RunFrames(10);

				Transform pivot = GameObject.FindGameObjectWithTag("CameraPivot").transform;
				Vector3 before = pivot.position;
				// A drag across empty screen must move the camera pivot by more than one unit.
				FingerGestures.Drag(new Vector2(100f, 100f), new Vector2(300f, 300f), 0.5f);
				Lift();
				Assert.True((pivot.position - before).magnitude > 1f);
			});
		}

		[Fact]
		public void ATapOnTheCafeAtLevelOneOpensItsFactoryPanelWhereIceIsCrafted()
		{
			RunAfterTheTutorial((menu, user, structures) =>
			{
				Assert.Equal(1, user.UserData.UserLevel);
				int ice = user.GetItem("Ice").ItemId;
				// No user item yet counts as zero held.
				int held = user.GetUserItem(ice) == null ? 0 : user.GetUserItem(ice).Quantity;
				FingerGestures.Tap(ScreenPointOf(user.GetUserStructureByName("Cafe")));
				Assert.True(Engine.RunUntil(() => Find<FactoryPanelView>() != null, 60));
				Engine.RunFrames(10);
				FactoryPanelView cafe = Find<FactoryPanelView>();
				// Picks the recipe cell whose item is Ice.
				Click(Object.FindObjectsOfType(typeof(ItemCraftRecipeView)).Cast<ItemCraftRecipeView>().First(x => x.ViewModel != null && x.ViewModel.Item.ItemId == ice).CraftItemButton);
				Engine.RunFrames(10);
				Click(cafe.CraftButton);
				Engine.RunFrames(10);
				// The water it lacks is listed alone and bought with gems for the craft; the Ice is
				// rushed and collected by a tap on the Cafe.
				AlertView missing = Find<AlertView>();
				// Exactly one missing item is listed.
				Assert.Equal(1, missing.ItemGrid.transform.childCount);
				Click(missing.ConfirmButton);
				Engine.RunFrames(30);
				Click(cafe.FactorySlotRushButton);
				Engine.RunFrames(10);
				Click(cafe.CloseButton);
				Assert.True(Engine.RunUntil(() => Find<FactoryPanelView>() == null, 100));
				FingerGestures.Tap(ScreenPointOf(user.GetUserStructureByName("Cafe")));
				// Collection shows as a rise in held Ice, polled because it arrives after the tap.
				Assert.True(Engine.RunUntil(() => user.GetUserItem(ice) != null && user.GetUserItem(ice).Quantity > held, 100));
			});
		}

		[Fact]
		public void ATapOnEmptyGroundClosesTheBuildPanelAndTheStructureInfoView()
		{
			RunAfterTheTutorial((menu, user, structures) =>
			{
				// Owned land between the pier, the Jacuzzi and the bush.
				Vector2 ground = ScreenPointOf(new Vector3(24f, 0f, 23f));
				Click(menu.BulidButton);
				Assert.True(Engine.RunUntil(() => Find<BuildStructurePanelView>() != null, 100));
				Engine.RunFrames(10);
				FingerGestures.Tap(ground);
				Assert.True(Engine.RunUntil(() => Find<BuildStructurePanelView>() == null, 100));

				// StructureId 13 is expected to open the info view rather than a panel.
				FingerGestures.Tap(ScreenPointOf(user.UserStructureList.Single(x => x.StructureId == 13)));
				Assert.True(Engine.RunUntil(() => Find<StructureInfoView>() != null, 30));
				Engine.RunFrames(10);
				FingerGestures.Tap(ground);
				Assert.True(Engine.RunUntil(() => Find<StructureInfoView>() == null, 30));
			});
		}

		[Fact]
		public void LockedLandTappedIsRefusedBelowItsLevelAndBoughtAtItForItsPrice()
		{
			RunAfterTheTutorial((menu, user, structures) =>
			{
				// Land 8, beside the starting land, opens at level 2 for 800 coins and two Map Pieces.
				System.Func<bool> tileFree = () =>
				{
					// Locked land occupies tile 25, 15 in the occupied matrix; once bought the
					// tile must read as empty or absent.
					Rotorz.Tile.TileData tile = StructureGrid.Instance.OccupiedMatrix.GetTile(25, 15);
					return tile == null || tile.Empty;
				};
				System.Func<TileGroupPanelView> tapLand = () =>
				{
					FingerGestures.Tap(ScreenPointOf(new Vector3(25f, 0f, 15f)));
					Assert.True(Engine.RunUntil(() => Find<TileGroupPanelView>() != null, 100));
					Engine.RunFrames(30);
					Assert.Equal(8, Find<TileGroupPanelView>().ViewModel.TileGroup.TileGroupId);
					return Find<TileGroupPanelView>();
				};
				TileGroupPanelView panel = tapLand();
				// Below the land's level the buy button is hidden; clicking it anyway must leave
				// the group unowned and the tile taken.
				Assert.False(panel.BuyButton.gameObject.activeSelf);
				Click(panel.BuyButton);
				Engine.RunFrames(10);
				Assert.Null(user.GetUserTileGroup(8));
				Assert.False(tileFree());
				Click(panel.CloseButton);
				Assert.True(Engine.RunUntil(() => Find<TileGroupPanelView>() == null, 100));

				// Cheats add experience and items; two XP steps are expected to reach exactly
				// level 2.
				menu.ViewModel.IsCheatEnabled = true;
				menu.ViewModel.AddXpCommand.Execute(null);
				menu.ViewModel.AddXpCommand.Execute(null);
				menu.ViewModel.AddAllItemCommand.Execute(null);
				menu.ViewModel.AddAllItemCommand.Execute(null);
				Assert.True(Engine.RunUntil(() => user.UserData.UserLevel == 2, 100));
				Engine.RunFrames(60);
				// Item 302's quantity is checked to drop by two with the purchase.
				int coins = user.UserData.UserCoin, pieces = user.GetUserItem(302).Quantity;
				Click(tapLand().BuyButton);
				Assert.True(Engine.RunUntil(() => Find<TileGroupPanelView>() == null, 100));
				Assert.NotNull(user.GetUserTileGroup(8));
				Assert.Equal(coins - 800, user.UserData.UserCoin);
				Assert.Equal(pieces - 2, user.GetUserItem(302).Quantity);
				Assert.True(tileFree());
			});
		}

		[Fact]
		public void AHoldOpensTheEditViewWhereADragMovesRotateTurnsOkSavesAndRemoveAsksAndRemoves()
		{
			RunAfterTheTutorial((menu, user, structures) =>
			{
				UserStructure grove = user.UserStructureList.Single(x => x.StructureId == 3);
				// Pans first so the structure is on screen for the hold.
				PanTo(ControllerOf(grove).transform.position);
				// A 0.7 second hold enters edit mode.
				FingerGestures.Hold(ScreenPointOf(grove), 0.7f);
				Lift();
				Assert.True(user.UserData.IsEditMode);
				StructureEditView edit = Find<StructureEditView>();

				// Three cells along z is free land.
				Vector3 to = ControllerOf(grove).transform.position + new Vector3(0f, 0f, 3f);
				FingerGestures.Drag(ScreenPointOf(grove), ScreenPointOf(to), 0.5f);
				Lift();
				Click(edit.RotateButton);
				Assert.True(edit.OkButton.isEnabled);
				Click(edit.OkButton);
				Engine.RunFrames(5);
				Assert.False(user.UserData.IsEditMode);
				Assert.Equal(to.z, grove.PositionZ);
				// One rotate is expected to leave the structure at 90.
				Assert.Equal(90, grove.Rotation);

				FingerGestures.Hold(ScreenPointOf(grove), 0.7f);
				Lift();
				Click(edit.RemoveButton);
				Assert.True(Engine.RunUntil(() => Find<AlertView>() != null, 100));
				Assert.Equal("Confirm remove structure?", Find<AlertView>().MessageLabel.text);
				// The second child of the alert's button grid is taken as the confirm button.
				Click(Find<AlertView>().ButtonGrid.transform.GetChild(1));
				Engine.RunFrames(10);
				// Removal takes the structure out of the user's list.
				Assert.DoesNotContain(grove, user.UserStructureList);
			});
		}
	}
}
