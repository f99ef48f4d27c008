using System.Linq;
using LanteFen.Controllers;
using RAIN.Core;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Views
{
	/// <summary>
	/// Views made from blank placeholder prefabs run as their prefabs would let them: the lookups the
	/// code makes of a placeholder (children by name, concrete components, serialized plain classes,
	/// a sprite's atlas) are answered, and no more.
	/// </summary>
	[Collection("DataFolder")]
	public class PlaceholderViewTests
	{
		[Fact]
		public void AStructureOnTheMapTakesATapOnItsTouchColliderToItsClickCommand()
		{
			using (var scene = new GameScene())
			{
				scene.RunToMainMenu(menu =>
				{
					try
					{
						Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(PierView)) != null, 300));
						Engine.RunFrames(2);
						var pier = (PierView)UnityEngine.Object.FindObjectOfType(typeof(PierView));
						bool clicked = false;
						pier.ViewModel.CloseInfoViewRequest.Raised += (sender, e) => clicked = true;
						// The finger collider the view's binding made forwards the tap to the view.
						GestureForwardEvents touch = pier.GetComponentsInChildren<GestureForwardEvents>().Single(g => g.target == pier.gameObject);

						touch.SendMessage("OnFingerTap", new TapGesture(), SendMessageOptions.DontRequireReceiver);
						Engine.RunFrames(2);

						Assert.True(clicked);
					}
					finally
					{
						// The main menu's timers stop with the application, not after the scene's services.
						Application.Quit();
						Engine.RunFrames(1);
					}
				});
			}
		}

		[Fact]
		public void ARegionNotYetOwnedJoinsItsBindingThroughTheLockedLandItsMapPaints()
		{
			using (var scene = new GameScene())
			{
				scene.RunToMainMenu(menu =>
				{
					try
					{
						// The map's view copies its locked-land prefab and paints it with its brush,
						// then the region's binding goes on to its lock and unlock signs.
						Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType(typeof(TileGroupView)).Length > 0, 300));
						Engine.RunFrames(2);
						var region = Object.FindObjectsOfType(typeof(TileGroupView)).Cast<TileGroupView>().First(v => v.ViewModel.UserTileGroup == null);
						Transform[] parts = region.GetComponentsInChildren<Transform>(true);

						Assert.Equal(!region.ViewModel.CanUnlock, parts.Single(t => t.name == "Sign_L01").gameObject.activeSelf);
						Assert.Equal(region.ViewModel.CanUnlock, parts.Single(t => t.name == "LandUnlockSign_L01").gameObject.activeSelf);
					}
					finally
					{
						Application.Quit();
						Engine.RunFrames(1);
					}
				});
			}
		}

		[Fact]
		public void APlaceholderCopyAnswersTheLookupsItsPrefabWouldAndNoMore()
		{
			Engine.Reset();
			GameObject art = (GameObject)Object.Instantiate(Resources.Load("Guests/Bob"));
			AnimatorController controller = art.AddComponent<AnimatorController>();

			// as CharacterView hands a guest's art its animator
			controller.Init(null);

			Assert.Same(art.GetComponent<Animator>(), controller.animator);
			Transform quad = art.transform.FindChild("Art/Quad");
			Assert.Same(quad, art.transform.FindChild("Art").FindChild("Quad"));
			Assert.NotNull(quad.GetComponentInChildren<AIRig>());
			// the game's own views are there only where its code puts them
			Assert.Null(art.GetComponentInChildren<GuestInfoView>());
			Assert.Null(NGUITools.FindInParents<UserTileSystemView>(quad.gameObject));

			var slot = (SlotMachinePanelView)Resources.Load("Views/UserInterfaces/SlotMachinePanelView", typeof(SlotMachinePanelView));
			GameObject copy = (GameObject)Object.Instantiate(slot.gameObject);
			Assert.Same(copy.transform, copy.GetComponent<SlotMachinePanelView>().Wallet.CoinLabel.transform.parent);
			var mainMenu = (UserMainMenuView)Resources.Load("Views/UserInterfaces/UserMainMenuView", typeof(UserMainMenuView));
			Assert.NotNull(mainMenu.PostCardText1.atlas.spriteMaterial);
		}
	}
}
