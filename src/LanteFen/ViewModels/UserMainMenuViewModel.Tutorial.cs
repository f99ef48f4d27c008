/*
 * Drives the in-game tutorial and the quest and story dialogs that follow it.
 * OnTutorialDialogMessage loads the named tutorial dialog and, for each known dialog name, sets
 * the mask, the continue button and camera interaction, and publishes focus messages for the
 * camera. DoTutorialContinue, bound through TutorialContinueCommand, either moves on to
 * NextTutorialDialogName or, at the end of a chain, finishes the first started tutorial it finds
 * in a fixed order. Because both methods share TutorialDialog, any step that sets it to null makes
 * the continue command do nothing until another TutorialDialogMessage arrives. The remaining
 * handlers send finished dialog groups, quest triggers, greeting dialogs and map cutscenes on to
 * the next panel or dialog group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Models.DB;
using LanteFen.Messages;
using UnityEngine;
using EvdaFen;
using LanteFen.Models;
using LanteFen.Services;
using EvdaFen.Threading;
using LanteFen.ViewModels;
using EvdaFen.Services.Facebook;
using EvdaFen.Services.Tapjoy;
using LanteFen;
using LanteFen.Views;
using Vectrosity;
using Pathfinding;
using SQLite;
using RAIN.Navigation;

namespace LanteFen.ViewModels
{						
	public partial class UserMainMenuViewModel : BaseViewModel
	{	
		/// <summary>
		/// With ClosePanel set, clears the character, the dialog and the mask. Otherwise it shows
		/// the named dialog with its character and then applies setup for that dialog name. A name
		/// with no case keeps the mask, button and camera state from the previous step.
		/// </summary>
		private void OnTutorialDialogMessage(TutorialDialogMessage message)
		{
			if (message.ClosePanel)
			{
				TutorialCharacter = null;
				TutorialDialog = null;
				ShowTutorialMask = false;
			}
			else
			{
				var tutorialDialog = UserModel.GetTutorialDialog(message.TutorialDialogName);
				TutorialCharacter = UserModel.GetCharacter(tutorialDialog.CharacterId);
				TutorialDialog = tutorialDialog;
				// Scratch variables that several cases below reuse for their lookups.
				UserStructure house = null;
				UserCharacter userCharacter = null;
				// Switches on the dialog that was just loaded. Cases that set TutorialDialog to
				// null stop DoTutorialContinue from advancing, so the next step must come from a
				// new message.
				switch (TutorialDialog.TutorialDialogName)
				{
				case "StartTutorial1":
					// Steps without a target object pass fixed offsets and Vector3.zero. Steps
					// that point at a UI element pass that element's position with zero offsets.
					UpdateTutorialMask(-500, 0, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = true;
					AllowInteractWithCamera = false;
					break;
				case "BuildHouse1":
					UpdateTutorialMask(500, 0, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = true;
					break;
				case "BuildHousePanel":
					TutorialDialog = null;
					// The BuildStructureIcon tagged object must be active when this dialog
					// arrives. FindGameObjectWithTag returns null otherwise, and reading transform
					// from null throws.
					UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildStructureIcon").transform.position, true, "top", 0.8f);
					AllowInteractWithCamera = true;
					// Moves the camera pivot to the fixed world point (21, 10, 4.5).
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().FlyTo(new Vector3(21, 10, 4.5f), 0);
					break;
				case "BuildHouse3":
					// Resets zoom and sets rotation to 45 before the focus message, so the camera
					// ends up at a known framing around the house.
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 0;
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().RotateAmount = 45;
					// A structure of type "house" must exist here, because its id is read without
					// a null check.
					house = UserModel.GetUserStructureOfType("house");
					var focusStructureMessage = new FocusStructureMessage(this);
					focusStructureMessage.UserStructureId = house.UserStructureId;
					focusStructureMessage.FocusCamera = true;
					// FocusCamera asks whichever subscriber handles FocusStructureMessage to move
					// the camera onto this structure.
					Publish (focusStructureMessage);
					UpdateTutorialMask(0, 70, Vector3.zero, true, "top", 0.6f);
					ShowTutorialContinueButton = false;
					AllowInteractWithCamera = false;
					break;
				case "BuildHouse4":
					UpdateTutorialMask(0, 76, Vector3.zero, true, "top", 0.6f);
					ShowTutorialContinueButton = false;
					break;
				case "GuestArrival1":
					ShowTutorialContinueButton = false;
					ShowTutorialMask = false;
					break;
				case "GuestHouseDesire1":
					TutorialDialog = null;
					ShowTutorialContinueButton = false;
					ShowTutorialMask = false;
					AllowInteractWithCamera = true;
					break;
				case "GuestHouseDesire2":
					ShowTutorialContinueButton = false;
					break;
				case "GuestHouseDesire3":
					ShowTutorialContinueButton = false;
					break;
				case "GuestHouseDesire4":
					break;
				case "SecondGuestZoom1":
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 0;
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().RotateAmount = 45;
					AllowInteractWithCamera = false;

					// Both the Coconut item and a character whose desire is that item must exist,
					// since both results are dereferenced without checks.
					userCharacter = UserModel.GetUserCharacterByItemDesire(UserModel.GetItem("Coconut").ItemId);
					var focusUserCharacterMessage1 = new FocusUserCharacterMessage(this);
					focusUserCharacterMessage1.UserCharacterId = userCharacter.UserCharacterId;
					focusUserCharacterMessage1.FocusCamera = true;
					this.Publish(focusUserCharacterMessage1);
					ShowTutorialContinueButton = true;
					break;
				case "Searching1":
					// Reuses the house variable for the first structure of type "resource".
					house = UserModel.GetUserStructureOfType("resource");
					var focusStructureMessage1 = new FocusStructureMessage(this);
					focusStructureMessage1.UserStructureId = house.UserStructureId;
					focusStructureMessage1.FocusCamera = true;
					Publish (focusStructureMessage1);
					UpdateTutorialMask(0, 50, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = false;
					break;
				case "Searching2":
					UpdateTutorialMask(36, -20, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = false;
					break;
				case "GuestItemOrderDesire1":
					userCharacter = UserModel.GetUserCharacterByItemDesire(UserModel.GetItem("Coconut").ItemId);
					var focusUserCharacterMessage2 = new FocusUserCharacterMessage(this);
					focusUserCharacterMessage2.UserCharacterId = userCharacter.UserCharacterId;
					focusUserCharacterMessage2.FocusCamera = true;
					this.Publish(focusUserCharacterMessage2);

					UpdateTutorialMask(0, 65, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = false;
					break;
				case "GuestItemOrderDesire2":
					UpdateTutorialMask(50, -70, Vector3.zero, true, "top", 0.8f);
					TutorialDialog = null;
					ShowTutorialContinueButton = false;
					break;
				case "GuestItemOrderDesire3":
					ShowTutorialContinueButton = true;
					ShowTutorialMask = false;
					break;
				case "GuestItemOrderDesire4":
					ShowTutorialContinueButton = true;
					ShowTutorialMask = true;
					break;
				case "BuildRecource1":
					UpdateTutorialMask(500, 0, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = true;
					break;
				// All three build panel steps share one setup: the mask points at the build icon,
				// the camera flies to (12, 10, 2) and the player may move it.
				case "BuildRecourcePanel3":
				case "BuildRecourcePanel6":
				case "BuildRecourcePanel9":
					TutorialDialog = null;
					UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildStructureIcon").transform.position, true, "top", 0.8f);
					AllowInteractWithCamera = true;
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().FlyTo(new Vector3(12f, 10, 2), 0);
					ShowTutorialContinueButton = true;
					break;
				case "BuildRecourceZoom1":
				case "BuildRecourceZoom2":
					//Tutorial dialog for this tutorial is updated in DoTutorialContinue()
					TutorialDialog = null;
					ShowTutorialContinueButton = false;
					// Turns on the XP display in the user data from this step onward.
					UserModel.UserData.ShowXPDisplay = true;
					break;
				case "BuildRecourceZoom4":
				case "BuildRecourceZoom7":
				case "BuildRecource2":
				{
					AllowInteractWithCamera = false;
					// Picks the first resource structure that is not the Water Fountain. If the
					// list is null, or holds only the fountain, no focus message is sent, but the
					// mask is still shown.
					var waterFountain = UserModel.GetStructure("Water Fountain");
					var house1 = UserModel.GetUserStructureListOfType("resource")?.Where(c => c.StructureId != waterFountain.StructureId)?.FirstOrDefault();
					if (house1 != null)
					{
						var focusStructureMessage4 = new FocusStructureMessage(this);
						focusStructureMessage4.UserStructureId = house1.UserStructureId;
						focusStructureMessage4.FocusCamera = true;
						Publish(focusStructureMessage4);
					}
					// UpdateTutorialMask sets visibility last with false, so the assignment on the
					// next line is what leaves the mask visible.
					UpdateTutorialMask(0, 70, Vector3.zero, false, "top", 0.6f);
					ShowTutorialMask = true;
					TutorialDialog = null;
					ShowTutorialContinueButton = false;
					break;
				}
				case "BuildRecourceZoom5":
				case "BuildRecourceZoom8":
					TutorialDialog = null;
					UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildButton").transform.position, true, "top", 0.8f);
					ShowTutorialContinueButton = false;
					AllowInteractWithCamera = false;
					break;
				// The mask is first placed on the build button but hidden. It only becomes visible
				// and moves onto a character when someone already desires Ice.
				case "BuildRecource3":
					TutorialDialog = null;
					ShowTutorialContinueButton = true;
					UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildButton").transform.position, false, "top", 0.8f);
					AllowInteractWithCamera = false;
					userCharacter = UserModel.GetUserCharacterByItemDesire(UserModel.GetItem("Ice").ItemId);
					if (userCharacter != null)
					{
						ShowTutorialMask = true;
						GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 0;
						GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().RotateAmount = 45;
						var focusUserCharacterMessage3 = new FocusUserCharacterMessage(this);
						focusUserCharacterMessage3.UserCharacterId = userCharacter.UserCharacterId;
						focusUserCharacterMessage3.FocusCamera = true;
						this.Publish(focusUserCharacterMessage3);
						UpdateTutorialMask(0, 65, Vector3.zero, true, "top", 0.8f);
						// Checks the StartCraftTutorial unlock before the ingredients are topped
						// up.
						UserModel.CheckUserTutorialUnlocked(TutorialId.StartCraftTutorial);
						// Tops up each Ice ingredient to the recipe quantity. For example, a
						// recipe needing 3 with 1 owned earns 2; with 5 owned the gap is -2 and
						// nothing is earned; with none owned the full 3 is earned.
						var recipeIngredients = UserModel.GetItemCraftMaterialListForRecipe(UserModel.GetItem("Ice").ItemId);
						foreach (var recipeIngredient in recipeIngredients)
						{
							UserItem userItem = UserModel.GetUserItem(recipeIngredient.ItemId);
							int quantityItemLeftToEarned = userItem != null ? (recipeIngredient.Quantity - userItem.Quantity) : recipeIngredient.Quantity;
							if (quantityItemLeftToEarned > 0)
							{
								UserModel.EarnItem(recipeIngredient.MaterialItemId, quantityItemLeftToEarned);
							}
						}
					}
					else
					{
						// without this kind of thing, you may miss showing first tutorial of crafting start tutorial after refresh. 
						EvdaFen.Threading.UIThreadDispatcher.Instance.EnqueueOnMainThread(WaitCharacterWithIce());
					}
					break;
				// Same camera reset and character focus as BuildRecource3. If no character desires
				// Ice, the mask is still switched on at its previous position.
				case "StartCraftTutorial1":
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 0;
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().RotateAmount = 45;
					var userCharacterById = UserModel.GetUserCharacterByItemDesire(UserModel.GetItem("Ice").ItemId);
					if (userCharacterById != null)
					{
						var focusUserCharacterMessage3 = new FocusUserCharacterMessage(this);
						focusUserCharacterMessage3.UserCharacterId = userCharacterById.UserCharacterId;
						focusUserCharacterMessage3.FocusCamera = true;
						this.Publish(focusUserCharacterMessage3);
						UpdateTutorialMask(0, 65, Vector3.zero, true, "top", 0.8f);
					}
					ShowTutorialMask = true;
					ShowTutorialContinueButton = false;
					break;
				case "FactoryCrafting1":
					var cafeStructure = UserModel.GetUserStructureByName("Cafe");
					var focusStructureMessage2  = new FocusStructureMessage(this);
					focusStructureMessage2.UserStructureId = cafeStructure.UserStructureId;
					focusStructureMessage2.FocusCamera = true;
					Publish(focusStructureMessage2);
					UpdateTutorialMask(-30, 35, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = true;
					break;
				case "FactoryCrafting2":
					// Looks among the direct children of the CurrentItemCraftRecipe object for the
					// first one named "000". If either that object or the child is missing,
					// nothing changes and the dialog stays open.
					GameObject currentItemCraftRecipe = GameObject.FindGameObjectWithTag("CurrentItemCraftRecipe");
					Transform craftObject = null;
					if (currentItemCraftRecipe != null)
					{
						foreach (Transform itemCraftRecipe in currentItemCraftRecipe.transform)
						{
							if (itemCraftRecipe.gameObject.name == "000")
							{
								craftObject = itemCraftRecipe;
								break;
							}
						}
					}
					if (craftObject != null)
					{
						UpdateTutorialMask(0, 0, craftObject.position, true, "top", 0.8f);
						ShowTutorialContinueButton = false;
						TutorialDialog = null;
					}
					break;
				case "FactoryCrafting3":
					UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("CraftButton").transform.position, true, "top", 0.8f);
					ShowTutorialContinueButton = false;
					TutorialDialog = null;
					break;
				case "FactoryCrafting4":
					// Points at the rush button and leaves the dialog and continue button as the
					// previous step left them.
					UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("CraftRushButton").transform.position, true, "top", 0.5f);
					break;
				case "FactoryCrafting5":
					UpdateTutorialMask(500, 0, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = true;
					break;
				case "FactoryCrafting6":
					// Shows the collect step only if a factory item for Ice exists. Otherwise the
					// craft tutorial is skipped through the user model.
					if (UserModel.GetUserFactoryItemByItemId(UserModel.GetItem("Ice").ItemId) != null)
					{
						UpdateTutorialMask(-33, 78, Vector3.zero, true, "top", 0.8f);
						ShowTutorialContinueButton = true;
						ShowTutorialMask = true;
					}
					else
					{
						UserModel.SkipCraftTutorial();
					}
					break;
				case "BuildFactory1":
					UpdateTutorialMask(500, 0, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = true;
					break;
				case "BuildFactoryZoom1":
				case "BuildFactoryZoom2":
					//Tutorial dialog for this tutorial is updated in DoTutorialContinue()
					TutorialDialog = null;
					ShowTutorialContinueButton = false;
					break;
				case "BuildFactoryPanel":
					TutorialDialog = null;
					UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildStructureIcon").transform.position, true, "top", 0.8f);
					AllowInteractWithCamera = true;
					GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().FlyTo(new Vector3(8f, 10, 8f), 0);
					ShowTutorialContinueButton = true;
					break;
				case "BuildFactory2":
					// User will close Build Panel by own
					ShowTutorialContinueButton = true;
					// The mask is hidden so the player can close the build panel before
					// continuing.
					ShowTutorialMask = false;
					CheckAutoUIProcess();
					break;
				case "FacilityEvent1":
					UpdateTutorialMask(20, 88, Vector3.zero, true, "top", 0.6f);
					ShowTutorialContinueButton = false;
					break;
				case "FacilityEvent2":
					var jacuzziUserStructure = UserModel.GetUserStructureByName("Jacuzzi");
					var focusStructureMessage3 = new FocusStructureMessage(this);
					focusStructureMessage3.UserStructureId = jacuzziUserStructure.UserStructureId;
					focusStructureMessage3.FocusCamera = true;
					// Shifts the focus point down by 0.1 for the Jacuzzi.
					focusStructureMessage3.OffsetY = -0.1f;
					Publish(focusStructureMessage3);
					ShowTutorialMask = false;
					ShowTutorialContinueButton = true;
					break;
				case "FacilityEvent4":
					UpdateTutorialMask(47, -15, Vector3.zero, true, "top", 0.6f);
					ShowTutorialContinueButton = false;
					break;
				case "FacilityEvent5":
					UpdateTutorialMask(0, -10, Vector3.zero, true, "top", 0.8f);
					ShowTutorialContinueButton = false;
					break;
				default:
					break;
				}
			}
		}

		public ICommand TutorialContinueCommand
		{
			get
			{
				// Creates the command on first access and then returns the cached instance, so
				// every binding shares one command.
				return _tutorialContinueCommand ?? (_tutorialContinueCommand = new MvxCommand(DoTutorialContinue));
			}
		}

		/// <summary>
		/// Does nothing without a current dialog. At the end of a chain it clears the tutorial UI
		/// and finishes one started tutorial. Otherwise it loads the next dialog and sets up the
		/// few names handled here.
		/// </summary>
		public void DoTutorialContinue()
		{
			if (TutorialDialog == null)
			{
				return;
			}
			else
			{
				string currentTutorialDialogName;
				if (string.IsNullOrEmpty(TutorialDialog.NextTutorialDialogName))
				{
					// The name is saved before TutorialDialog is cleared, because the branches
					// below compare it.
					currentTutorialDialogName = TutorialDialog.TutorialDialogName;
					TutorialCharacter = null;
					TutorialDialog = null;
					ShowTutorialMask = false;

					// Only the first started tutorial in this order is handled per call. For
					// example, if SecondGuestZoom is started, GuestItemOrderDesire is not finished
					// on the same press.
					if (UserModel.IsUserTutorialStarted(TutorialId.SecondGuestZoom))
					{
						UserModel.FinishUserTutorial(TutorialId.SecondGuestZoom);
					}
                    else if (UserModel.IsUserTutorialStarted(TutorialId.GuestItemOrderDesire))
                    {
                        UserModel.FinishUserTutorial(TutorialId.GuestItemOrderDesire);
                        InvokeOnMainThread(() => IStatisticsService.LogFinishTutorial());
                        // The Tapjoy engagement is reported only for the GunSword skin, and only
                        // when a service resolves.
                        if (EvdaFen.ApplicationDetails.CurrentSkin == ApplicationSkin.GunSword)
                        {
                            ITapjoyService tapjoyService = Cirrious.CrossCore.Mvx.Resolve<ITapjoyService>();
                            if (tapjoyService != null)
                            {
                                tapjoyService.ActionComplete(EvdaFenApplicationDetails.CurrentDetails.TapjoyInfo.TutorialFinishEngagementId);
                            }
                        }
						// Once the guest order tutorial is finished, level-based quests are
						// checked and the UI process countdown is set to 5.
						UserModel.CheckAndStartUserQuestsByLevel();
						_uiProcessCountDown = 5;
					}
					else if (UserModel.IsUserTutorialStarted(TutorialId.BuildFactory))
					{
						// BuildFactory finishes only from BuildFactory2, and only once at least
						// one Ice Cream Parlor exists. If the lookup returns null, the count is 0
						// and the tutorial stays started.
						if (currentTutorialDialogName == "BuildFactory2")
						{
							var iceCreamParlorStructure = UserModel.GetUserStructureByName("Ice Cream Parlor");
							int sameStructureCreated = iceCreamParlorStructure != null ? UserModel.GetUserStructureCount(iceCreamParlorStructure.StructureId) : 0;
							if (sameStructureCreated >= 1)
							{
								UserModel.FinishUserTutorial(TutorialId.BuildFactory);
								CheckAutoUIProcess();
							}
						}
					}
					else if (UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial))
					{
						UserModel.FinishUserTutorial(TutorialId.StartCraftTutorial);
					}
					else if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
					{
						if (currentTutorialDialogName == "FactoryCrafting1")
						{
							// Closes the tutorial panel through a message, then opens the factory
							// panel for the Cafe.
							Publish(new TutorialDialogMessage(this) { ClosePanel = true });
							var cafeStructure = UserModel.GetUserStructureByName("Cafe");
							this.ShowViewModel<FactoryPanelViewModel>(new FactoryPanelViewModel.Parameters{UserStructureId = cafeStructure.UserStructureId, UpdateUIProcess = true});
						}
						else if (currentTutorialDialogName == "FactoryCrafting5")
						{
							Publish(new TutorialDialogMessage(this) { ClosePanel = true });
							// Publishes a focus message with default fields.
							Publish(new FocusStructureMessage(this));
						}
						else if (currentTutorialDialogName == "FactoryCrafting6")
						{
							// Collects the Cafe's factory output and then refocuses on the
							// character who wants Ice, if one exists.
							var userStructure = UserModel.GetUserStructureByName("Cafe");
							var collectUserFactoryItemMessage = new CollectUserFactoryItemMessage(this);
							collectUserFactoryItemMessage.StructureId = userStructure.StructureId;
							Publish(collectUserFactoryItemMessage);
							var userCharacterById = UserModel.GetUserCharacterByItemDesire(UserModel.GetItem("Ice").ItemId);
							if (userCharacterById != null)
							{
								var focusUserCharacterMessage3 = new FocusUserCharacterMessage(this);
								focusUserCharacterMessage3.UserCharacterId = userCharacterById.UserCharacterId;
								focusUserCharacterMessage3.FocusCamera = true;
								Publish(focusUserCharacterMessage3);
								UpdateTutorialMask(0, 65, Vector3.zero, true, "top", 0.8f);
								AllowInteractWithCamera = false;
							}
						}
					}
				}
				else
				{
					// Advances along the chain. Only the names tested below get extra setup here,
					// while the switch in OnTutorialDialogMessage covers dialogs that arrive by
					// message.
					var tutorialDialog = UserModel.GetTutorialDialog(TutorialDialog.NextTutorialDialogName);
					TutorialCharacter = UserModel.GetCharacter(tutorialDialog.CharacterId);
					TutorialDialog = tutorialDialog;

					if (TutorialDialog.TutorialDialogName == "BuildRecourceZoom2")
					{
						// Logs the A/B test group, then edits the loaded text in place. Every '3'
						// character becomes '1' and "Fountains" becomes "Fountain", so "Build 3
						// Fountains" reads "Build 1 Fountain".
						IStatisticsService.ABTestGroup("ABTest");
						TutorialDialog.DialogText = TutorialDialog.DialogText.Replace('3', '1');
						TutorialDialog.DialogText = TutorialDialog.DialogText.Replace("Fountains", "Fountain");
					}
					if (TutorialDialog.TutorialDialogName == "StartTutorial4")
					{
						// The obstacle lookup result is dereferenced, so obstacle 8 must be
						// unlocked at this step.
						UserStructure userStructure = UserModel.GetUnlockedObstacle(8);//Cell1
						var focusStructureMessage = new FocusStructureMessage (this);
						focusStructureMessage.UserStructureId = userStructure.UserStructureId;
						focusStructureMessage.FocusCamera = true;
						Publish (focusStructureMessage);
						UpdateTutorialMask(0, 10, Vector3.zero, true, "top", 0.8f);
						ShowTutorialContinueButton = false;
					}
					else if (TutorialDialog.TutorialDialogName == "BuildHouseAdd2")
					{
						UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildButton").transform.position, true, "top", 0.8f);
						ShowTutorialContinueButton = false;
					}
					else if (TutorialDialog.TutorialDialogName == "FacilityEvent3")
					{
						UpdateTutorialMask(0, 25, Vector3.zero, true, "top", 0.8f);
						ShowTutorialContinueButton = false;
						GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 0;
					}
					else if (TutorialDialog.TutorialDialogName == "BuildRecourceZoom2" || TutorialDialog.TutorialDialogName == "BuildRecourceZoom5" || TutorialDialog.TutorialDialogName == "BuildRecourceZoom8")
					{
						UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildButton").transform.position, true, "top", 0.8f);
						ShowTutorialContinueButton = false;
					}
					else if (TutorialDialog.TutorialDialogName == "BuildFactoryZoom1")
					{
						UpdateTutorialMask(0, 0, GameObject.FindGameObjectWithTag("BuildButton").transform.position, true, "top", 0.8f);
						// The dialog is cleared after the mask is placed, so the continue button
						// is shown but the command returns early until a new message arrives.
						TutorialDialog = null;
						ShowTutorialContinueButton = true;
					}
				}
			}
		}

		/// <summary>
		/// Shared setter for every mask property. Visibility is assigned last, after position, hint
		/// type and scale. Every call in this class passes the scale explicitly.
		/// </summary>
		private void UpdateTutorialMask(float positionX, float positionY, Vector3 position, bool showMask, string tutorialHintType, float tutorialMaskScale = 1.0f)
		{
			TutorialMaskPositionX = positionX;
			TutorialMaskPositionY = positionY;
			TutorialMaskPosition = position;
			TutorialHintType = tutorialHintType;
			TutorialMaskScale = tutorialMaskScale;
			ShowTutorialMask = showMask;
		}

		public void DisposeAllTimer()
		{
			KillTimer ();
		}

		/// <summary>
		/// Marks the triggered quest as read and opens its start dialog group only when the group
		/// id is positive.
		/// </summary>
		private void OnNewQuestImoTriggered(object sender, NewQuestImoTriggeredEventArgs e)
		{
			int questId = e.QuestId;
			UserModel.ReadUserQuest(questId);
			var quest = UserModel.GetQuest(questId);
			if (quest.StartDialogGroupId > 0)
			{
				ShowDialog(questId, quest.StartDialogGroupId);
			}
		}

		/// <summary>
		/// A group with dialog rows opens the dialog panel. A group with no rows is started as a
		/// map cutscene instead.
		/// </summary>
		private void ShowDialog(int questId, int dialogGroupId)
		{
			IEnumerable<LanteFen.Models.DB.Dialog> dialogs = UserModel.GetDialogByDialogGroupId(dialogGroupId);
			if (dialogs.Any())
			{
				this.ShowViewModel<DialogPanelViewModel>(new DialogPanelViewModel.Parameters { QuestId = questId, DialogGroupId = dialogGroupId, AnimatePanel = true, UpdateUIProcess = true });
			}
			else
			{
				UserModel.StartMapCutsceneByDialogGroupId(dialogGroupId);
			}
		}

		/// <summary>
		/// A positive trigger id sends the player to the trigger's target and finishes no story
		/// tutorial. Otherwise the next group is shown, and at most one of StoryIntro or
		/// StoryIntroCheer is finished, in that order.
		/// </summary>
		private void OnFinishDialogGroupMessage(FinishDialogGroupMessage message)
		{
			if (message.ImoTriggerId > 0)
			{
				GoToImoTriggerBubbleTarget(message);
			}
			else
			{
				ShowNextDialogGroup(message.DialogGroupId);
				if (UserModel.IsUserTutorialStarted(TutorialId.StoryIntro))
				{
					UserModel.FinishUserTutorial(TutorialId.StoryIntro);
				}
				else if (UserModel.IsUserTutorialStarted(TutorialId.StoryIntroCheer))
				{
					UserModel.FinishUserTutorial(TutorialId.StoryIntroCheer);
				}
			}
		}

		/// <summary>
		/// Does nothing while the UI process is blocked. It dispatches on the dialog type string,
		/// and types other than opening, closing and greeting are ignored.
		/// </summary>
		private void OnFinishSelbeTiaDialogMessage(FinishSelbeTiaDialogMessage message)
		{
			if (!IsUIProcessBlocked())
			{
				if (message.SelbeTiaDialogType == "opening")
				{
					this.ShowViewModel<QuestTaskPanelViewModel> (new QuestTaskPanelViewModel.Parameters{ InitialSelbeTiaQuestId = message.SelbeTiaQuestId, UpdateUIProcess = true });
				}
				else if (message.SelbeTiaDialogType == "closing")
				{
					this.ShowViewModel<QuestRewardPanelViewModel> (new QuestRewardPanelViewModel.Parameters{ InitialSelbeTiaQuestId = message.SelbeTiaQuestId, UpdateUIProcess = true});
				}
				else if (message.SelbeTiaDialogType == "greeting")
				{
					// Before the tutorial ends, a greeting either skips the story intro and checks
					// the StartTutorial unlock, or shows the intro, depending on the feature
					// switch. After it ends, a greeting checks quests, plays a voice line and
					// resumes automatic UI.
					if (!UserModel.IsTutorialEnded())
					{
						if (FeatureSwitch.CurrentSettings.CanSkipStoryIntro)
						{
							UserModel.SkipStoryIntro();
							UserModel.CheckUserTutorialUnlocked(TutorialId.StartTutorial);
						} else {
							ShowStoryIntro = true;
						}
					} else
					{
						UserModel.CheckCanFinishVisibleQuests();
						IVoiceOverService.Play("returngame");
						CheckAutoUIProcess();
					}
				}
			}
		}

		/// <summary>
		/// Only the first positive target is used, checked in this order: structure, then quest,
		/// then item.
		/// </summary>
		private void GoToImoTriggerBubbleTarget(FinishDialogGroupMessage message)
		{
			var imoTrigger = UserModel.GetImoTrigger(message.ImoTriggerId);
			if (imoTrigger.BubbleStructureId > 0)
			{
				var structure = UserModel.GetStructure(imoTrigger.BubbleStructureId);
				if (structure != null)
					this.ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters { StructureType = structure.StructureType, HintedStructureId = structure.StructureId, UpdateUIProcess = true });
			}
			else if (imoTrigger.BubbleQuestId > 0)
			{
				var userQuest = UserModel.GetUserQuest(imoTrigger.BubbleQuestId);
				// The quest panel opens only for a quest whose stored state string equals the name
				// of the started enum value.
				if (userQuest != null && userQuest.State == EvdaFen.Quest.QuestState.started.ToString())
				{
					this.ShowViewModel<QuestTaskPanelViewModel>(new QuestTaskPanelViewModel.Parameters { QuestId = userQuest.QuestId, UpdateUIProcess = true });
				}
			}
			else if (imoTrigger.BubbleItemId > 0)
			{
				var itemCraftRecipe = UserModel.GetItemCraftRecipe(imoTrigger.BubbleItemId);
				if (itemCraftRecipe != null)
				{
					// The structure returned for the recipe is dereferenced, so the user must own
					// the structure that crafts the hinted item.
					var userStructure = UserModel.GetUserStructure(itemCraftRecipe.StructureId, 1);
					var focusStructureMessage = new FocusStructureMessage(this);
					focusStructureMessage.UserStructureId = userStructure.UserStructureId;
					focusStructureMessage.ShowHintButton = true;
					focusStructureMessage.FocusCamera = true;
					focusStructureMessage.ItemId = itemCraftRecipe.ItemId;
					Publish(focusStructureMessage);
				}
			}
		}

		/// <summary>
		/// Ending a map cutscene group finishes StoryIntroYouArrival before the next dialog group
		/// is shown.
		/// </summary>
		private void OnMapCutsceneGroupFinished(object sender, MapCutsceneGroupFinishedEventArgs e)
		{
			UserModel.FinishUserTutorial(TutorialId.StoryIntroYouArrival);
			ShowNextDialogGroup(e.DialogGroupId);
		}
	}
}
